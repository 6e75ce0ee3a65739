// Stand-in for TextMesh Pro's font asset: a type only, named by the font weights table.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
