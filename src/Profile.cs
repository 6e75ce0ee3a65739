/*
 * The key/value bag behind Preference: any value under a string key, a change event, and a time
 * stamp that moves on every change. ToJSon stores each value with its type name, so FromJSon gives
 * back the same types (bool, string, float, dictionaries, ProfileInfo...). Engine objects such as
 * textures inside a stored value are left out.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;

public class Profile
{
    public event GenericEventHandler OnChanged;

    private const string JSON_ID = "id";
    private const string JSON_TIME_STAMP = "timeStamp";
    private const string JSON_VALUES = "values";
    private const string JSON_TYPE = "type";
    private const string JSON_VALUE = "value";

    // Public fields are written like properties; members holding engine objects are skipped.
    private static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        TypeInfoResolver = new DefaultJsonTypeInfoResolver
        {
            Modifiers =
            {
                info =>
                {
                    if (info.Kind != JsonTypeInfoKind.Object)
                        return;
                    for (int i = info.Properties.Count - 1; i >= 0; i--)
                    {
                        if (typeof(UnityEngine.Object).IsAssignableFrom(info.Properties[i].PropertyType))
                            info.Properties.RemoveAt(i);
                    }
                }
            }
        }
    };

    private string id;
    private long timeStamp;
    private Dictionary<string, object> values = new Dictionary<string, object>();

    public Profile(string id)
    {
        this.id = id;
        Touch();
    }

    public string ID
    {
        get { return id; }
    }

    /// <summary>
    /// Milliseconds since 1970 (UTC) of the last change.
    /// </summary>
    public long TimeStamp
    {
        get { return timeStamp; }
    }

    public bool HasKey(string key)
    {
        return values.ContainsKey(key);
    }

    public object GetValue(string key)
    {
        object value;
        values.TryGetValue(key, out value);
        return value;
    }

    /// <summary>
    /// The value under key as T; default(T) when the key is absent or holds null.
    /// </summary>
    public T GetValue<T>(string key)
    {
        object value = GetValue(key);
        if (value == null)
            return default(T);
        if (value is T)
            return (T)value;
        return (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
    }

    public void SetValue(string key, object value)
    {
        values[key] = value;
        Changed();
    }

    public void DeleteKey(string key)
    {
        if (values.Remove(key))
            Changed();
    }

    public string ToJSon()
    {
        JsonObject stored = new JsonObject();
        foreach (KeyValuePair<string, object> pair in values)
        {
            JsonObject entry = new JsonObject();
            if (pair.Value != null)
            {
                Type type = pair.Value.GetType();
                // Types of the app and of the core library are found by their full name alone.
                bool local = type.Assembly == typeof(Profile).Assembly || type.Assembly == typeof(object).Assembly;
                entry[JSON_TYPE] = local ? type.FullName : type.AssemblyQualifiedName;
                entry[JSON_VALUE] = JsonSerializer.SerializeToNode(pair.Value, type, options);
            }
            stored[pair.Key] = entry;
        }

        JsonObject root = new JsonObject();
        root[JSON_ID] = id;
        root[JSON_TIME_STAMP] = timeStamp;
        root[JSON_VALUES] = stored;
        return root.ToJsonString();
    }

    /// <summary>
    /// Rebuilds a Profile written by ToJSon; null when the text is not one.
    /// </summary>
    public static Profile FromJSon(string json)
    {
        JsonObject root;
        try
        {
            root = JsonNode.Parse(json) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
        if (root == null)
            return null;

        Profile profile = new Profile((string)root[JSON_ID]);
        profile.timeStamp = (long)root[JSON_TIME_STAMP];

        JsonObject stored = root[JSON_VALUES] as JsonObject;
        if (stored != null)
        {
            foreach (KeyValuePair<string, JsonNode> pair in stored)
            {
                JsonObject entry = pair.Value as JsonObject;
                Type type = entry == null || entry[JSON_TYPE] == null ? null : Type.GetType((string)entry[JSON_TYPE]);
                profile.values[pair.Key] = type == null ? null : entry[JSON_VALUE].Deserialize(type, options);
            }
        }

        return profile;
    }

    private void Changed()
    {
        Touch();
        if (OnChanged != null)
            OnChanged();
    }

    private void Touch()
    {
        timeStamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}
