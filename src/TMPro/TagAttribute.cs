/*
 * Locates an attribute by its start index and length, plus its hash code.
 */
namespace TMPro
{

    public struct TagAttribute
    {
        public int startIndex;
        public int length;
        public int hashCode;
    }
}
