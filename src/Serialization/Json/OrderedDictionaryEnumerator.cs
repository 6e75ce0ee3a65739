/*
 * Lets ordered JSON objects be walked through the non-generic dictionary enumerator interfaces by
 * wrapping a typed key/value enumerator. Every property reads the wrapped enumerator's Current, so
 * MoveNext must be called before the first read, as with any enumerator.
 */
using System.Collections;
using System.Collections.Generic;


namespace Serialization.Json
{
    internal class OrderedDictionaryEnumerator : IEnumerator,
                                                 IDictionaryEnumerator
    {
        IEnumerator<KeyValuePair<string, JsonData>> list_enumerator;

        public OrderedDictionaryEnumerator(IEnumerator<KeyValuePair<string, JsonData>> enumerator)
        {
            list_enumerator = enumerator;
        }

        public object Current
        {
            // The non-generic Current is a boxed DictionaryEntry built fresh on each read.
            get { return Entry; }
        }

        public DictionaryEntry Entry
        {
            get
            {
                KeyValuePair<string, JsonData> curr = list_enumerator.Current;
                return new DictionaryEntry(curr.Key, curr.Value);
            }
        }

        public object Key
        {
            get { return list_enumerator.Current.Key; }
        }

        public object Value
        {
            get { return list_enumerator.Current.Value; }
        }

        public bool MoveNext()
        {
            return list_enumerator.MoveNext();
        }

        /// <summary>
        /// Reset is passed on to the wrapped enumerator.
        /// </summary>
        public void Reset()
        {
            list_enumerator.Reset();
        }
    }
}
