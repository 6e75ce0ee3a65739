/*
 * A JSON value read by JsonMapper: object, array or scalar, held by the LitJson package's JsonData.
 * Unlike the package, indexing an object by an absent key (or indexing a non-object) gives null, an
 * object can be walked as KeyValuePairs (Dictionary) or DictionaryEntries (foreach), and ToString of
 * a scalar gives its text: a string's own value, "true"/"false", or the number as written in JSON.
 */
using System.Collections;
using System.Collections.Generic;

namespace Serialization.Json
{
    public class JsonData : IEnumerable
    {
        private readonly LitJson.JsonData inner;

        internal JsonData(LitJson.JsonData inner)
        {
            this.inner = inner;
        }

        /// <summary>
        /// Null stays null, so a JSON null member reads as null like an absent one.
        /// </summary>
        internal static JsonData Wrap(LitJson.JsonData inner)
        {
            return inner == null ? null : new JsonData(inner);
        }

        public JsonData this[string key]
        {
            get
            {
                if (!inner.IsObject || !inner.ContainsKey(key))
                    return null;

                return Wrap(inner[key]);
            }
        }

        public JsonData this[int index]
        {
            get { return Wrap(inner[index]); }
        }

        /// <summary>
        /// Members of an object or items of an array; 0 for a scalar.
        /// </summary>
        public int Count
        {
            get { return inner.IsObject || inner.IsArray ? inner.Count : 0; }
        }

        /// <summary>
        /// The members of an object in their written order; empty for anything else.
        /// </summary>
        public IEnumerable<KeyValuePair<string, JsonData>> Dictionary
        {
            get
            {
                if (!inner.IsObject)
                    yield break;

                foreach (string key in new List<string>(inner.Keys))
                    yield return new KeyValuePair<string, JsonData>(key, Wrap(inner[key]));
            }
        }

        /// <summary>
        /// An object enumerates DictionaryEntry (key, JsonData); an array its items.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (inner.IsObject)
                return new OrderedDictionaryEnumerator(Dictionary.GetEnumerator());

            List<JsonData> items = new List<JsonData>();
            for (int i = 0; i < Count; i++)
                items.Add(this[i]);
            return items.GetEnumerator();
        }

        public override string ToString()
        {
            if (inner.IsString)
                return (string)inner;
            if (inner.IsBoolean)
                return (bool)inner ? "true" : "false";
            return inner.ToJson();
        }

        public static explicit operator int(JsonData data)
        {
            if (data.inner.IsInt)
                return (int)data.inner;
            if (data.inner.IsLong)
                return (int)(long)data.inner;
            return int.Parse(data.ToString(), System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
