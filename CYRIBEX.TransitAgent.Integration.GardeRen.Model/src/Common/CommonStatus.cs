using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;

public class CommonStatus
{
    public DateTime? CreateDateTime { get; set; }

    public BankStatus BankStatus { get; set; }

    public string? Message { get; set; }

    public string? ParentDocumentNumber { get; set; }

    public string? RecordId { get; set; }

    public string? Meta { get; set; }
}
