/*
 * Marker attribute with no data of its own, allowed only on properties.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Attributes;

[AttributeUsage(AttributeTargets.Property)]
public class ContainsRussianNamesAttribute : Attribute
{
}
