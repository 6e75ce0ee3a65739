/*
 * Converts a value as read from JSON (TJson) into the type a target member has (TValue); registered
 * with JsonMapper.RegisterImporter.
 */
namespace Serialization.Json
{
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
