/*
 * Serializable pair of font assets, one regular and one italic typeface.
 */
using UnityEngine;


namespace TMPro
{
    [System.Serializable]

    public struct TMP_FontWeights
    {
        public TMP_FontAsset regularTypeface;
        public TMP_FontAsset italicTypeface;
    }
}
