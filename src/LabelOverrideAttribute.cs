using System;
using UnityEngine;

/// <summary>
/// Shows a field in the inspector under the given label instead of its name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LabelOverrideAttribute : PropertyAttribute
{
    public string label;

    public LabelOverrideAttribute(string label)
    {
        this.label = label;
    }
}
