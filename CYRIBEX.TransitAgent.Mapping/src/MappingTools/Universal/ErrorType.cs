/*
 * Error kinds for mapping: validation checks, then write, path and read failures.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal;

public enum ErrorType
{
	Required,
	MinLength,
	MaxLength,
	Regex,
	FailedToWrite,
	FailPath,
	FailRead,
}
