// Stand-in for UnityEngine.UI.Graphic: the base of drawn UI elements; keeps its color and knows its RectTransform.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private Color graphicColor = Color.white;

        public virtual Color color
        {
            get { return graphicColor; }
            set { graphicColor = value; }
        }

        public RectTransform rectTransform => transform as RectTransform;
    }
}
