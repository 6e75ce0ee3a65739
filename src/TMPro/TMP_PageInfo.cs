/*
 * Records one page's character index range plus its ascender, baseline and descender.
 */
namespace TMPro
{

    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }
}
