/*
 * Static helpers that turn JSON text into a typed object, an object of a runtime Type or a
 * JsonData tree, and turn an object back into JSON, all through JsonMapper. Each read builds a
 * JsonReader that accepts comments and single-quoted strings.
 */
using UnityEngine;
using Serialization.Json;
using System;

public class JSonManager
{
    public JSonManager()
    {
    }

    public static T ToObject<T>(string json) where T : new()
    {
        var reader = new JsonReader(json);
        reader.AllowComments = true;
        reader.AllowSingleQuotedStrings = true;
        reader.SkipNonMembers = true;

        return JsonMapper.ToObject<T>(reader);
    }

    public static object ToObject(Type type, string json)
    {
        var reader = new JsonReader(json);
        reader.AllowComments = true;
        reader.AllowSingleQuotedStrings = true;
        reader.SkipNonMembers = true;

        return JsonMapper.ToObject(type, reader);
    }

    /// <summary>
    /// Unlike both ToObject methods, this reader leaves SkipNonMembers unset.
    /// </summary>
    public static JsonData ToData(string json)
    {
        var reader = new JsonReader(json);
        reader.AllowComments = true;
        reader.AllowSingleQuotedStrings = true;

        return JsonMapper.ToObject(reader);
    }   

    public static string ToJSon(object obj)
    {
        return JsonMapper.ToJson(obj);
    }
}
