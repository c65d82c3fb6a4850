using System;
using UnityEngine;

/// <summary>
/// Draws a titled line above a field in the inspector.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class SeparatorAttribute : PropertyAttribute
{
    public string title;

    public SeparatorAttribute(string title)
    {
        this.title = title;
    }
}
