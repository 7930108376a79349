/*
 * Two severity levels; numbering starts at 1, so a default value of 0 matches neither member.
 */
namespace CYRIBEX.TransitAgent.Gateway.Model.Enums;

public enum Severity
{
	ERROR = 1,
	INFO = 2
}
