/*
 * Read-only outcome for one employee line: identity, account, sum, an EmployeeStatus result and an
 * optional bank message. It exposes only getters, so consumers cannot change a result.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IEmployeeResult
    {
        public string? LineId { get; }
        public string? LineNumber { get; }
        public string? FirstName { get; }
        public string? LastName { get; }
        public string? Account { get; }
        public decimal Sum { get; }
        public EmployeeStatus Result { get; }
        public string? BankMessage { get; }
    }
}
