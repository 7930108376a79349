/*
 * Enum with one member, Empty, which EnumMember maps to an empty string.
 */
using System.Runtime.Serialization;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

public enum BrasaTroRequestType
{
    [EnumMember(Value = "")]
    Empty
}
