/*
 * Serializes an object graph to a line-based text format and reads it back. The value constructors
 * walk the graph with Unwrap, recording each distinct object that is not a primitive, enum or
 * collection and caching field lists per type. ToString then writes one type name per line, an
 * empty line, and a block per recorded object, where a field naming another object holds O plus
 * that object's number. The text constructors run Decode, which creates an empty instance per
 * block and keeps each field's raw text until all blocks are read, so references may point
 * forward.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Serialization.CTOF
{
    public class CTOF
    {
        /// <summary>
        /// A block might read R0, then count:3, then name:"abc", then next:O1, then tags:[1,2],
        /// each on its own line, and end with an empty line. N standing alone is null.
        /// </summary>
        private const char Object = 'O';
        private const char Null = 'N';
        private const char RootObject = 'R';
        private const char ChildObject = 'C';
        private const char Property = ':';
        private const char LineBreak = '\n';
        private const char NameBreak = '.';
        private const char String = '"';
        private const char ArrayOpen = '[';
        private const char ArrayClose = ']';
        private const char ArrayDimension = ';';
        private const char DictionaryOpen = '{';
        private const char DictionaryClose = '}';
        private const char ItemEnumeration = ',';

        /// <summary>
        /// Keeps the text after the colon together with its field, so conversion can wait until
        /// every object in the text exists.
        /// </summary>
        private struct Binding
        {
            public string value;
            public FieldInfo field;

            public Binding(string value, FieldInfo field)
            {
                this.value = value;
                this.field = field;
            }
        }

        /// <summary>
        /// Two fields are equal when their names match and their hashes match. The hash mixes in
        /// the declaring type's name, so same-named fields declared in different types normally
        /// stay apart.
        /// </summary>
        private class FieldComparer : IEqualityComparer<FieldInfo>
        {
            public bool Equals(FieldInfo x, FieldInfo y)
            {
                if (object.ReferenceEquals(x, y)) return true;
                if (GetHashCode(x) != GetHashCode(y)) return false;
                if (x.Name != y.Name) return false;
                return true;
            }
            public int GetHashCode(FieldInfo obj)
            {
                return obj.Name.GetHashCode() ^ obj.DeclaringType.Name.GetHashCode();
            }
        }

        private Stream stream;
        /// <summary>
        /// An object's position here is its number, written as O plus that number and matching the
        /// order of the blocks. ToString fills it from the recorded objects, Decode from the blocks
        /// in read order.
        /// </summary>
        private object[] sortedValues;
        private IList<object> root;

        /// <summary>
        /// Field list per type, filled by Unwrap when encoding and from resolved header lines when
        /// decoding. When encoding, the key order also gives the index each block writes after R or
        /// C.
        /// </summary>
        private Dictionary<Type, FieldInfo[]> types = new Dictionary<Type, FieldInfo[]>();
        private HashSet<object> unwrapped = new HashSet<object>();
        /// <summary>
        /// Compared by reference, so every boxed struct and every object with its own Equals keeps
        /// a separate binding list.
        /// </summary>
        private Dictionary<object, List<Binding>> linked = new Dictionary<object, List<Binding>>(ReferenceEqualityComparer.Instance);

        public CTOF(object value)
        {
            root = new List<object>() { value };
            Unwrap(root);
        }
        public CTOF(IList<object> values)
        {
            root = values;
            Unwrap(root);
        }

        public CTOF(string data)
        {
            stream = new MemoryStream(Encoding.UTF8.GetBytes(data));
            Decode();
        }
        /// <summary>
        /// The StreamReader in Decode disposes this stream when reading ends.
        /// </summary>
        public CTOF(Stream stream)
        {
            this.stream = stream;
            Decode();
        }

        public IList<object> Root { get { return root; } }

        /// <summary>
        /// Walks values depth first. Dictionaries give their keys and values and other enumerables
        /// their items, while any other object is recorded and its field values are walked in turn.
        /// </summary>
        private void Unwrap(IEnumerable wrapped)
        {
            Type type = null;
            foreach (object value in wrapped)
            {
                if (value == null) continue;
                // Skipping recorded objects also ends the walk on cyclic references.
                if (unwrapped.Contains(value)) continue;
                type = value.GetType();
                if (type.IsPrimitive || type.IsEnum) continue;
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    var dict = value as IDictionary;
                    Unwrap(dict.Keys);
                    Unwrap(dict.Values);
                    continue;
                }
                // Strings, arrays and lists are walked for their items but never recorded, so each
                // field holding one writes it inline and decoding builds a separate instance per
                // field.
                if (typeof(IEnumerable).IsAssignableFrom(type))
                {
                    Unwrap((IEnumerable)value);
                    continue;
                }
                unwrapped.Add(value);
                if (!types.TryGetValue(type, out FieldInfo[] fields))
                {                    
                    fields = GetFields(type);
                    types.Add(type, fields);

                }
                Unwrap(fields.Select(x => x.GetValue(value)).ToArray());
            }
        }

        /// <summary>
        /// Reads type names until the first empty line, then blocks. Each block is an R or C line
        /// with a header index, then field lines, then an empty line.
        /// </summary>
        private void Decode()
        {
            if (stream == null) return;

            List<Type> typeList = new List<Type>();
            List<Binding> bindings = new List<Binding>();
            Type type = null;
            FieldInfo[] fields = null;
            List<object> values = new List<object>();
            root = new List<object>();
            object value = null;
            bool declarations = true;

            using (StreamReader reader = new StreamReader(stream))
            {
                while (!reader.EndOfStream)
                {
                    string line = reader.ReadLine(); 

                    if (declarations)
                    {
                        if (line.Length == 0)
                        {
                            declarations = false;
                            type = null;
                            continue;
                        }
                        // A name that resolves to no loaded type is kept as null, so each block's
                        // index still lines up with the header line it came from.
                        type = GetType(line);
                        typeList.Add(type);
                        if (type == null) continue;
                        types.Add(type, GetFields(type));
                        continue;
                    }

                    if (line.Length == 0)
                    {
                        // Bindings are filed only when the block closes, under the instance they
                        // will fill. A block of an unknown type files nothing.
                        if (value != null)
                            linked.Add(value, bindings);

                        type = null;
                        fields = null;
                        continue;
                    }

                    if (type == null)
                    {
                        if (line[0] != ChildObject && line[0] != RootObject)
                            throw new SerializationException("Object is not root or child.");
                        int typeIndex = -1;
                        bool child = line[0] == ChildObject;
                        try
                        {
                            typeIndex = Convert.ToInt32(line.Substring(1));
                        }
                        catch (Exception e)
                        {
                            throw new SerializationException("Fail to convert a type index. First line of an object should be its type.", e);
                        }
                        if (typeIndex == -1) continue;
                        if (typeIndex >= typeList.Count) continue;

                        type = typeList[typeIndex];
                        if (type == null)
                        {
                            // An object of an unknown type reads as null; its field lines are skipped.
                            type = typeof(object);
                            value = null;
                            values.Add(null);
                            continue;
                        }
                        fields = types[type];

                        try
                        {
                            bindings = new List<Binding>();
                            // Activator.CreateInstance needs a parameterless constructor or a
                            // struct type. A failure here is wrapped in SerializationException.
                            value = Activator.CreateInstance(type);
                            // values grows once per created or unknown block, so the i-th block
                            // read becomes sortedValues[i], the target of O plus i.
                            values.Add(value);
                            if (!child) root.Add(value);
                        }
                        catch (Exception e)
                        {
                            throw new SerializationException("Fail to create a serialized type.", e);
                        }
                        continue;
                    }

                    if (value == null) continue;

                    // Splits at the first colon only, so map:{"a":1} gives the name map and the
                    // value {"a":1}. A line with no colon is ignored.
                    var sub = line.Split(new char[] { Property }, 2);
                    if (sub.Length != 2) continue;
                    // Names that match no field, such as those written from GetObjectData, are
                    // dropped.
                    var field = fields.FirstOrDefault(x => x.Name == sub[0]);
                    if (field == null) continue;
                    bindings.Add(new Binding(sub[1], field));
                }
            }

            sortedValues = values.ToArray();
            // Fields are set only after every block exists, so a reference can point to a later
            // object. The entries are copied first because StringToValue removes struct entries
            // during the loop.
            foreach (var tuple in linked.ToArray())
            {
                // A struct that an object bound before it holds has its fields already (see StringToValue).
                if (!linked.Remove(tuple.Key)) continue;
                for (int i = 0; i < tuple.Value.Count; i++)
                {
                    var binding = tuple.Value[i];
                    binding.field.SetValue(tuple.Key, StringToValue(binding.value, binding.field.FieldType));
                }
            }
        }        

        /// <summary>
        /// Writes the header from types, then one block per recorded object. It sets sortedValues
        /// before any field is written, because ValueToString reads it to number references.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            Type[] typeArray = types.Keys.ToArray();
            for (int i = 0; i < typeArray.Length; i++)
            {
                Type type = typeArray[i];
                // A type without a namespace writes as .Name, and GetType builds names the same
                // way, so it still matches.
                builder.Append(type.Namespace);
                builder.Append(NameBreak);
                builder.Append(type.Name);
                builder.Append(LineBreak);
            }
            builder.Append(LineBreak);

            // Objects are numbered in the set's enumeration order, and blocks follow that same
            // order.
            sortedValues = unwrapped.ToArray();
            for (int i = 0; i < sortedValues.Length; i++)
            {
                object value = sortedValues[i];

                Type type = value.GetType();
                int typeIndex = Array.IndexOf(typeArray, type);
                if (typeIndex == -1) continue;
                FieldInfo[] fields = types[type];

                builder.Append(root.Contains(value) ? RootObject : ChildObject);
                builder.Append(typeIndex);
                builder.Append(LineBreak);

                // ISerializable types write the pairs from GetObjectData in place of their fields.
                if (typeof(ISerializable).IsAssignableFrom(type))
                {
                    ISerializable serializable = value as ISerializable;
                    SerializationInfo info = new SerializationInfo(type, new FormatterConverter());
                    serializable.GetObjectData(info, new StreamingContext());

                    var serializableEnum = info.GetEnumerator();
                    while (serializableEnum.MoveNext())
                    {
                        var serializableInfo = serializableEnum.Current;

                        builder.Append(serializableInfo.Name);
                        builder.Append(Property);
                        builder.Append(ValueToString(serializableInfo.Value));
                        builder.Append(LineBreak);
                    }
                }
                else
                {
                    for (int j = 0; j < fields.Length; j++)
                    {
                        var field = fields[j];

                        builder.Append(field.Name);
                        builder.Append(Property);
                        builder.Append(ValueToString(field.GetValue(value)));
                        builder.Append(LineBreak);
                    }
                }                
                builder.Append(LineBreak);
            }

            return builder.ToString();
        }        

        private string ValueToString(object value)
        {
            if (value == null)
                return new string(new char[] { Null });

            // Escaping keeps a value on one line, so ReadLine in Decode never splits it, and
            // Regex.Unescape in StringToValue reverses it. For example, a quote gains a backslash
            // before it, and a line break becomes a backslash and n.
            if (value is string || value is char)
                return String + value.ToString().Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("\"", "\\\"") + String;

            Type type = value.GetType();
            if (type.IsPrimitive)
                return value.ToString();
            // Enums are written as their number, which Enum.Parse reads back.
            if (type.IsEnum)
                return ((Enum)value).ToString("D");

            StringBuilder builder = new StringBuilder();
            // A 2 by 3 array holding 1 to 6 writes as [1,2,3;4,5,6].
            if (type.IsArray)
            {
                builder.Append(ArrayOpen);
                Array array = value as Array;
                int dimension = array.Rank;
                int[] indices = new int[dimension];
                bool[] end = new bool[dimension];
                StringBuilder arrayBuilder = new StringBuilder();
                ArrayIteration(arrayBuilder, array, 0, dimension, indices, end);
                builder.Append(arrayBuilder.ToString());
                builder.Append(ArrayClose);
            }
            else if (typeof(IDictionary).IsAssignableFrom(type))
            {
                // Entries write as key:value joined by commas, such as {"a":1,"b":2}.
                builder.Append(DictionaryOpen);

                var dictEnum = (value as IDictionary).GetEnumerator();
                bool hasNext = dictEnum.MoveNext();
                while (hasNext)
                {
                    var entry = dictEnum.Entry;

                    builder.Append(ValueToString(entry.Key));
                    builder.Append(Property);
                    builder.Append(ValueToString(entry.Value));

                    hasNext = dictEnum.MoveNext();
                    if (hasNext) builder.Append(ItemEnumeration);
                }

                builder.Append(DictionaryClose);
            }
            else if (typeof(IEnumerable).IsAssignableFrom(type))
            {
                builder.Append(ArrayOpen);

                var enumerable = (value as IEnumerable).GetEnumerator();
                bool hasNext = enumerable.MoveNext();
                while (hasNext)
                {
                    builder.Append(ValueToString(enumerable.Current));

                    hasNext = enumerable.MoveNext();
                    if (hasNext) builder.Append(ItemEnumeration);
                }

                builder.Append(ArrayClose);
            }
            else
            {
                // An object that is not in sortedValues writes nothing, and StringToValue reads
                // that back as null.
                int i = Array.IndexOf(sortedValues, value);
                if (i != -1)
                {
                    builder.Append(Object);
                    builder.Append(i);
                }
            }

            return builder.ToString();            
        }
        /// <summary>
        /// The leading character is checked before the field type. A quote, bracket, brace or O
        /// decides the kind, only unmarked text falls to enum or primitive parsing, and anything
        /// else throws.
        /// </summary>
        private object StringToValue(string data, Type type)
        {
            if (data.Length == 0) return null;
            // Only the lone mark is null; a primitive such as NaN may start with it.
            if (data.Length == 1 && data[0] == Null) return null;
            if (data[0] == String)
            {
                string text = Regex.Unescape(data.Substring(1, data.Length - 2));
                return type == typeof(char) ? (object)text[0] : text;
            }
            if (data[0] == ArrayOpen)
            {
                // For a non-array collection the element type is its first generic argument, as in
                // List<int>.
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                // [1,2;3,4] gives the rows 1,2 and 3,4, then four items. [] gives no rows and no
                // items.
                List<string> rows = Split(data.Substring(1, data.Length - 2), ArrayDimension);
                List<object> items = new List<object>();
                foreach (string row in rows)
                    foreach (string item in Split(row, ItemEnumeration))
                        items.Add(StringToValue(item, element));
                if (!type.IsArray)
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    return list;
                }
                // A two-dimensional array is written row by row, rows separated by ArrayDimension.
                Array array = type.GetArrayRank() == 1 ? Array.CreateInstance(element, items.Count)
                    : Array.CreateInstance(element, rows.Count, rows.Count == 0 ? 0 : items.Count / rows.Count);
                // Item i goes to row i divided by the row length and column i modulo it. With rows
                // of 2, item 3 lands at [1,1].
                for (int i = 0; i < items.Count; i++)
                {
                    if (array.Rank == 1) array.SetValue(items[i], i);
                    else array.SetValue(items[i], i / array.GetLength(1), i % array.GetLength(1));
                }
                return array;
            }
            else if (data[0] == DictionaryOpen)
            {
                Type[] arguments = type.GetGenericArguments();
                IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                // Entries split at commas, then at colons, both only outside strings and brackets,
                // so a quoted key holding a colon stays whole.
                foreach (string entry in Split(data.Substring(1, data.Length - 2), ItemEnumeration))
                {
                    List<string> pair = Split(entry, Property);
                    dictionary.Add(StringToValue(pair[0], arguments[0]), StringToValue(pair[1], arguments[1]));
                }
                return dictionary;
            }
            else if (data[0] == Object)
            {
                int index = -1;
                try
                {
                    index = Convert.ToInt32(data.Substring(1));
                }
                catch (Exception e)
                {
                    throw new SerializationException(string.Format("Fail to read an object index at \"{0}\".", data), e);
                }
                // O-1 and numbers past the last block throw.
                if (index == -1 || index >= sortedValues.Length) throw new SerializationException("Object index is out of range.");
                // A struct is copied where it is stored, so it takes its own fields first.
                if (sortedValues[index] is ValueType && linked.Remove(sortedValues[index], out List<Binding> own))
                    foreach (var binding in own)
                        binding.field.SetValue(sortedValues[index], StringToValue(binding.value, binding.field.FieldType));
                return sortedValues[index];
            }
            else if (type.IsEnum)
            {
                return Enum.Parse(type, data);
            }
            else if (type.IsPrimitive)
            {
                try
                {
                    return Convert.ChangeType(data, type);
                }
                catch (Exception e)
                {
                    throw new SerializationException(string.Format("Failed to convert data \"{0}\" to type {1}.", data, type.Name), e);
                }
            }
            else
            {
                throw new SerializationException("A primitive property is assigned to non-primitive type.");
            }
        }
        // Splits at the separators that are outside strings and nested brackets.
        private static List<string> Split(string data, char separator)
        {
            List<string> parts = new List<string>();
            // Empty text gives no parts rather than one empty part, which lets [] and {} decode as
            // empty.
            if (data.Length == 0) return parts;
            int depth = 0, start = 0;
            bool quoted = false;
            // With comma as separator, a quoted a,b, then [1,2], then 3 give three parts. A
            // trailing separator leaves a final empty part.
            for (int i = 0; i < data.Length; i++)
            {
                char c = data[i];
                // An escaped character inside a string is passed over with its backslash.
                if (quoted && c == '\\') i++;
                else if (c == String) quoted = !quoted;
                else if (quoted) continue;
                else if (c == ArrayOpen || c == DictionaryOpen) depth++;
                else if (c == ArrayClose || c == DictionaryClose) depth--;
                else if (c == separator && depth == 0)
                {
                    parts.Add(data.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(data.Substring(start));
            return parts;
        }

        /// <summary>
        /// Visits elements in row-major order, one recursion level per dimension. indices holds the
        /// current position, and end marks which dimensions are at their upper bound.
        /// </summary>
        private void ArrayIteration(StringBuilder builder, Array array, int current, int dimension, int[] indices, bool[] end)
        {
            int lower = array.GetLowerBound(current);
            int upper = array.GetUpperBound(current);
            for (int i = lower; i <= upper; i++)
            {
                indices[current] = i;
                end[current] = i == upper;
                if (current == dimension - 1)
                {
                    builder.Append(ValueToString(array.GetValue(indices.ToArray())));
                    if (i < upper) builder.Append(ItemEnumeration);
                    else
                    {
                        bool allEnd = true;
                        for (int j = 0; j < end.Length; j++)
                        {
                            if (!end[j]) allEnd = false;
                        }
                        // In a 2 by 3 array, [0,2] adds a semicolon and [1,2], where all
                        // dimensions end, adds none.
                        if (!allEnd) builder.Append(ArrayDimension);
                    }
                }
                else
                {
                    ArrayIteration(builder, array, current + 1, dimension, indices, end);
                }
            }
        }

        /// <summary>
        /// Takes the type's own public and non-public instance fields and merges in those of each
        /// base type, up to but not including object.
        /// </summary>
        private static FieldInfo[] GetFields(Type type, bool recursive = false)
        {
            if (type.IsPrimitive)
                return new FieldInfo[0];
            List<FieldInfo> fields;
            if (recursive)
                fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).ToList();
            else
                fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).ToList();
            // Base types are read without DeclaredOnly, so inherited fields come up again deeper
            // in the recursion. FieldComparer lets Union drop those repeats.
            if (type.BaseType != null && type.BaseType != typeof(object))
                fields = fields.Union(GetFields(type.BaseType, true), new FieldComparer()).ToList();
            return fields.ToArray();
        }
        /// <summary>
        /// Searches every assembly loaded in the domain for a matching Namespace.Name and returns
        /// the first match or null. A nested type matches by its own name alone.
        /// </summary>
        private static Type GetType(string namespaced)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            for (int i = 0; i < assemblies.Length; i++)
            {
                var assembly = assemblies[i];
                Type[] types = assembly.GetTypes();
                for (int j = 0; j < types.Length; j++)
                {
                    var type = types[j];
                    if (type.Namespace + NameBreak + type.Name == namespaced)
                        return type;
                }
            }
            return null;
        }
    }
}
