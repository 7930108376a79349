/*
 * Error handling choices as declared: Ignore is 0, Fatal is 3.
 */
namespace CYRIBEX.TransitAgent.Mapping.MappingTools.Universal.Mapper;

public enum ErrorHandlingPolicy
{
	Ignore,
	LogWarning,
	LogError,
	Fatal,
}
