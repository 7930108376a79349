/*
 * Describes one employee line in a payroll or card-issue list. It carries personal and
 * identity-document details, birthplace, card and bank details, payment figures, and a status with
 * a message. Nearly every member is nullable; Amount, WithheldAmount, Gender and Status are not,
 * so they always hold a value.
 */
using CYRIBEX.TransitAgent.Common.Enums;

namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface IEmployee
    {
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? MiddleName { get; set; }
        public string? Account { get; set; }
        /// <summary>
        /// Amount and WithheldAmount are non-nullable decimals, so a missing figure cannot be told
        /// apart from zero.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal WithheldAmount { get; set; }
        public string? BankBic { get; set; }
        public string? Card { get; set; }
        public string? Inn { get; set; }
        /// <summary>
        /// LineId and LineNumber also appear on IEmployeeResult, which is how a result can be
        /// matched back to its source line.
        /// </summary>
        public string? LineId { get; set; }
        public string? LineNumber { get; set; }
        public string? Osb { get; set; }
        public string? DepartmentBranch { get; set; }
        public string? ReceiptResult { get; set; }
        public string? ReceiptStatus { get; set; }
        public string? Snils { get; set; }
        public string? AddInfo { get; set; }
        public string? DocumentType { get; set; }
        public string? DocumentSeries { get; set; }
        public string? DocumentNumber { get; set; }
        public DateTime? DocumentStartDate { get; set; }
        public string? DocumentBy { get; set; }
        public string? DocumentDivisionCode { get; set; }
        public string? DocumentTypeCode { get; set; }
        public DateTime? BirthDate { get; set; }
        public Gender Gender { get; set; }
        public string? Position { get; set; }
        /// <summary>
        /// Each birthplace level comes as a pair: a full value and a matching Short value.
        /// </summary>
        public string? BirthPlaceRegion { get; set; }
        public string? BirthPlaceRegionShort { get; set; }
        public string? BirthPlaceDistrict { get; set; }
        public string? BirthPlaceDistrictShort { get; set; }
        public string? BirthPlaceCity { get; set; }
        public string? BirthPlaceCityShort { get; set; }
        public string? BirthPlaceLocality { get; set; }
        public string? BirthPlaceLocalyShort { get; set; }
        /// <summary>
        /// Three separate text fields are provided for embossing, each optional.
        /// </summary>
        public string? EmbossedTextField1 { get; set; }
        public string? EmbossedTextField2 { get; set; }
        public string? EmbossedTextField3 { get; set; }

        public string? Currency { get; set; }

        /// <summary>
        /// Nullable bool, so residency has three states: yes, no, or unknown.
        /// </summary>
        public bool? IsResident { get; set; }

        public string? Citizenship { get; set; }

        public string? PhoneNumber { get; set; }

        public string? ServiceNumber { get; set; }

        public DateTime? RegistrationDate { get; set; }

        /// <summary>
        /// Unlike Amount, SalaryAmount is nullable and may be absent.
        /// </summary>
        public decimal? SalaryAmount { get; set; }

        public DateTime? PaymentDate { get; set; }

        public string? ContactPhoneNumber { get; set; }

        /// <summary>
        /// Uses the same EmployeeStatus enum as IEmployeeResult.Result.
        /// </summary>
        public EmployeeStatus Status { get; set; }

        public string? Message { get; set; }
    }
}
