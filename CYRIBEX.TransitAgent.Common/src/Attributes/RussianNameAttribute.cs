using System;

namespace CYRIBEX.TransitAgent.Common.Attributes;

/// <summary>
/// Russian name of an enum member.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class RussianNameAttribute(string name) : Attribute
{
    public string Name { get; } = name;
}
