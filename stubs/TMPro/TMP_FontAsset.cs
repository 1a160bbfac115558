// Stand-in for TMPro.TMP_FontAsset: a font asset (no glyphs).
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
