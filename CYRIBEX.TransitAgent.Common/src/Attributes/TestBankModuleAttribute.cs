/*
 * Marker attribute with no data of its own, applicable only to classes.
 */
using System;

namespace CYRIBEX.TransitAgent.Common.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TestBankModuleAttribute : Attribute
    {
    }
}
