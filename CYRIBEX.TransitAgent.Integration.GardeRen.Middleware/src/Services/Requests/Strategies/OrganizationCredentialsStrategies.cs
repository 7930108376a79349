using CYRIBEX.TransitAgent.Adapter.Contracts;
using CYRIBEX.TransitAgent.Adapter.Services.Requests.Strategies;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Newtonsoft.Json.Linq;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Requests.Strategies;

/// <summary>
/// An organisation's credentials as the terminal sends them: the 002 fields plus the mutual-TLS client
/// certificate (PFX as base64) that the bank's secured address requires.
/// </summary>
public class OrganizationCredentialsDto : IOrganizationCredentialsDto
{
    public string? ClientId { get; set; }
    public string? ClientSecret { get; set; }
    public string? Description { get; set; }
    public string? Certificate { get; set; }
    public string? CertificatePassword { get; set; }
    public BrasaTroCertificateType CertificateType { get; set; } = BrasaTroCertificateType.RSA;
}

public class OrganizationCredentialsCreateRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsCreateRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork)
{
    protected override OrganizationCredentialsEntity CreateEntity(OrganizationCredentialsDto dto) => new()
    {
        ClientId = dto.ClientId,
        ClientSecret = dto.ClientSecret,
        Description = dto.Description,
        Certificate = string.IsNullOrWhiteSpace(dto.Certificate) ? null : Convert.FromBase64String(dto.Certificate),
        CertificatePassword = dto.CertificatePassword,
        CertificateType = dto.CertificateType
    };
}

public class OrganizationCredentialsUpdateRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsUpdateRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity, OrganizationCredentialsDto>(unitOfWork)
{
    protected override void ApplyAdapterSpecificUpdate(OrganizationCredentialsEntity entity, OrganizationCredentialsDto dto)
    {
        if (string.IsNullOrWhiteSpace(dto.Certificate))
            return;

        entity.Certificate = Convert.FromBase64String(dto.Certificate);
        entity.CertificatePassword = dto.CertificatePassword;
        entity.CertificateType = dto.CertificateType;
    }
}

public class OrganizationCredentialsGetRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsGetRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    protected override JObject MapToResponseItem(OrganizationCredentialsEntity entity) => new()
    {
        ["clientId"] = entity.ClientId,
        ["description"] = entity.Description,
        ["hasCertificate"] = entity.Certificate != null,
        ["certificateType"] = entity.CertificateType.ToString()
    };
}

public class OrganizationCredentialsListRequestProcessStrategy(UnitOfWork unitOfWork)
    : OrganizationCredentialsListRequestProcessStrategyBase<UnitOfWork, OrganizationCredentialsEntity>(unitOfWork)
{
    protected override OrganizationCredentialsResponseContent.OrganizationCredentialsItem MapToItem(OrganizationCredentialsEntity entity) => new()
    {
        ClientId = entity.ClientId!,
        Description = entity.Description!
    };
}
