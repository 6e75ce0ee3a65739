// Stand-in for UnityEngine.Material and Shader: a material names its shader and holds its values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>Any shader name is found (no shader is compiled).</summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; }

        public void SetInt(string name, int value)
        {
            ints[name] = value;
        }

        public int GetInt(string name)
        {
            int value;
            return ints.TryGetValue(name, out value) ? value : 0;
        }

        public bool SetPass(int pass)
        {
            return true;
        }
    }
}
