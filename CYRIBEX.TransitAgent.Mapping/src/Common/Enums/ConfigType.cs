/*
 * Configuration kinds; numbering starts at 1, so Converter is 2.
 */
namespace CYRIBEX.TransitAgent.Mapping.Common.Enums;

public enum ConfigType
{
	Unknown = 1,
	Converter,
	Migration,
	Form,
}
