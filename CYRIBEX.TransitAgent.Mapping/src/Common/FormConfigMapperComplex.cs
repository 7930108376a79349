/*
 * Adds an optional FormType to the fields that UniversalMapperComplex carries.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Mapping.Common;

public class FormConfigMapperComplex : UniversalMapperComplex
{
    public FormType? FormType { get; set; }
}
