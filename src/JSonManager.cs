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

        var data = JsonMapper.ToObject<T>(reader);

        return data;
    }

    public static object ToObject(Type type, string json)
    {
        var reader = new JsonReader(json);
        reader.AllowComments = true;
        reader.AllowSingleQuotedStrings = true;
        reader.SkipNonMembers = true;

        var data = JsonMapper.ToObject(type, reader);

        return data;
    }

    public static JsonData ToData(string json)
    {
        var reader = new JsonReader(json);
        reader.AllowComments = true;
        reader.AllowSingleQuotedStrings = true;

        var data = JsonMapper.ToObject(reader);

        return data;
    }   

    public static string ToJSon(object obj)
    {
        return JsonMapper.ToJson(obj);
    }
}
