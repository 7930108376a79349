using System;

namespace CYRIBEX.TransitAgent.Mapping.Helpers;

/// <summary>
/// Marks a date property whose clock time is kept as written, with the time offset dropped.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class IgnoreTimeOffsetAttribute : Attribute
{
}
