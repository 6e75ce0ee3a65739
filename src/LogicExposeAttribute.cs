/*
 * Tags a class with one LogicExposition value, fixed at construction and read back through Logic.
 */
using System;

/// <summary>
/// Subclasses don't inherit the tag.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class LogicExposeAttribute : Attribute
{
    LogicExposition logic;

    public LogicExposeAttribute(LogicExposition logic)
    {
        this.logic = logic;
    }

    public LogicExposition Logic
    {
        get
        {
            return this.logic;
        }
    }
}
