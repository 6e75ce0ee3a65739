/*
 * Links a sprite index to the character and vertex positions it occupies.
 */
using UnityEngine;


namespace TMPro
{
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;  
    }
}
