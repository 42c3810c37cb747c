/*
 * Parameter attribute carrying an editor property hint and optional hint string, both fixed by the
 * constructor and read-only afterwards.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Godot;

[AttributeUsage(AttributeTargets.Parameter)]
sealed class HintAttribute : Attribute
{
    public HintAttribute(PropertyHint propertyHint = PropertyHint.None, string? hintString = null)
    {
        PropertyHint = propertyHint;
        HintString = hintString;
    }

    public PropertyHint PropertyHint { get; }
    public string? HintString { get; }
}
