/*
 * Reads JSON text for JsonMapper, with the LitJson package's reader doing the work. The three
 * switches let the text hold comments and single-quoted strings, and let members that the target
 * type lacks be skipped instead of failing.
 */
namespace Serialization.Json
{
    public class JsonReader
    {
        internal readonly LitJson.JsonReader Inner;

        public JsonReader(string json)
        {
            Inner = new LitJson.JsonReader(json);
        }

        public bool AllowComments
        {
            get { return Inner.AllowComments; }
            set { Inner.AllowComments = value; }
        }

        public bool AllowSingleQuotedStrings
        {
            get { return Inner.AllowSingleQuotedStrings; }
            set { Inner.AllowSingleQuotedStrings = value; }
        }

        public bool SkipNonMembers
        {
            get { return Inner.SkipNonMembers; }
            set { Inner.SkipNonMembers = value; }
        }
    }
}
