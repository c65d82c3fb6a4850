/*
 * A field attribute holding the name of another property and a value to compare it with, for a
 * Unity property drawer to read.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public class ConditionalFieldAttribute : PropertyAttribute
{
    public string propertyName;
    public object compareValue;

    public ConditionalFieldAttribute(string propertyName, object compareValue)
    {
        this.propertyName = propertyName;
        this.compareValue = compareValue;
    }
}
