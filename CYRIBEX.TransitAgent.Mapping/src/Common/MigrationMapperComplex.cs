/*
 * Extends UniversalMapperComplex with FromVersion and ToVersion, both stored as double.
 */
namespace CYRIBEX.TransitAgent.Mapping.Common;

public class MigrationMapperComplex : UniversalMapperComplex
{
    public double FromVersion { get; set; }

    public double ToVersion { get; set; }
}
