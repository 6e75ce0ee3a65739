/*
 * Pairs a JSON string with the type name of its source object, so both serialise together.
 */
using System;

/// <summary>
/// General Wrapper to transform Classes in JSon string.
/// </summary>
[Serializable]
public class ObjectWrapper
{
    public string data;	// JSon String representation of the wrapped class.
    public string type;	// Type name of the wrapped Class.
}
