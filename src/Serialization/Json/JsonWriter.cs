/*
 * Writes JSON step by step into a StringBuilder (objects, arrays, member names and values), with the
 * LitJson package's writer doing the work and checking that the steps form valid JSON.
 */
using System.Text;

namespace Serialization.Json
{
    public class JsonWriter
    {
        private readonly LitJson.JsonWriter writer;

        public JsonWriter(StringBuilder sb)
        {
            writer = new LitJson.JsonWriter(sb);
        }

        public void WriteObjectStart()
        {
            writer.WriteObjectStart();
        }

        public void WriteObjectEnd()
        {
            writer.WriteObjectEnd();
        }

        public void WriteArrayStart()
        {
            writer.WriteArrayStart();
        }

        public void WriteArrayEnd()
        {
            writer.WriteArrayEnd();
        }

        public void WritePropertyName(string name)
        {
            writer.WritePropertyName(name);
        }

        public void Write(int value)
        {
            writer.Write(value);
        }

        public void Write(float value)
        {
            writer.Write(value);
        }

        public void Write(string value)
        {
            writer.Write(value);
        }
    }
}
