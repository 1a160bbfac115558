// Stand-in for UnityEngine.Behaviour: a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (enabledFlag == value)
                {
                    return;
                }
                enabledFlag = value;
                OnEnabledChanged();
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledFlag && !destroyed && (object)gameObjectRef != null && gameObjectRef.activeInHierarchy; }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }
}
