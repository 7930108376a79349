/*
 * Imports SPD correction documents through BaseImportStrategy. It supplies the SPD correction
 * endpoint, the request and response message types, message status D6 and error status Sts104. Its
 * four services go unchanged to the base constructor. GetApiId pulls DocumentId from a serialized
 * SpdRequestId, and GetResponseBlob builds a CommonStatus blob from the response and the stored
 * request. It uses the same SpdRequestId and SpdResponse models as SpdImportStrategy, but it also
 * accepts an empty response.
 */
using CYRIBEX.TransitAgent.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using Serilog;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Services;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Configuration;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;
using CYRIBEX.TransitAgent.Adapter.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

public class SpdCorrectionImportStrategy : BaseImportStrategy
{
    public override string Endpoint => EndPoints.SPD_CORRECTION_ENDPOINT;

    public override BrasaTroMessageType MessageType => BrasaTroMessageType.BrasaTro_SpdCorrectionRequest;

    public override BrasaTroMessageType ResponseMessageType => BrasaTroMessageType.BrasaTro_SpdCorrectionResponse;

    public override MessageStatus MessageStatus => MessageStatus.D6;

    public override BankStatus ErrorStatus => BankStatus.Sts104;

    protected override ILogger Log => Serilog.Log.ForContext<SpdCorrectionImportStrategy>();

    public SpdCorrectionImportStrategy(
        IStatusService statusService, 
        IApiClient client,
        IUnitOfWork unitOfWork,
        ISignService signService) : base(statusService, client, unitOfWork, signService)
    {
    }

    protected override byte[] GetResponseBlob(RequestMessageEntity request, byte[] response)
    {
        // A null or zero-length response skips deserialization. For example, an empty array leaves
        // spdResponse null, and the blob is still built with Sts105 and Meta set to null.
        var spdResponse = response != null && response.Length > 0 ? response.ToModel<SpdResponse>() : null;
        // The request content is deserialized unconditionally, so it must hold an SpdRequestId
        // whatever the response was.
        var requestId = request.Content.ToModel<SpdRequestId>();
        return new CommonStatus
        {
            ParentDocumentNumber = request.DocumentNumber,
            BankStatus = BankStatus.Sts105,
            CreateDateTime = DateTime.Now,
            Meta = spdResponse != null ? spdResponse.ToJsonString() : null,
            RecordId = requestId.DocumentId
        }.ToBlob();
    }

    /// <summary>
    /// DocumentId sits directly on SpdRequestId, unlike the nested Document.Id read by the RSTS and
    /// SVO strategies.
    /// </summary>
    protected override string GetApiId(byte[] request)
    {
        return request.ToModel<SpdRequestId>().DocumentId;
    }
}
