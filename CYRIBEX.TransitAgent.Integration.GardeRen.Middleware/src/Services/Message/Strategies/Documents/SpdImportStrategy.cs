/*
 * Imports SPD documents through BaseImportStrategy. It supplies the SPD endpoint, the request and
 * response message types, message status D6 and error status Sts104. Its four services go
 * unchanged to the base constructor. GetApiId pulls DocumentId from a serialized SpdRequestId, and
 * GetResponseBlob packs the SpdResponse and the request's identifiers into a CommonStatus blob.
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

public class SpdImportStrategy : BaseImportStrategy
{
    public override string Endpoint => EndPoints.SPD_ENDPOINT;

    public override BrasaTroMessageType MessageType => BrasaTroMessageType.BrasaTro_SpdRequest;

    public override BrasaTroMessageType ResponseMessageType => BrasaTroMessageType.BrasaTro_SpdResponse;

    public override MessageStatus MessageStatus => MessageStatus.D6;

    public override BankStatus ErrorStatus => BankStatus.Sts104;

    protected override ILogger Log => Serilog.Log.ForContext<SpdImportStrategy>();

    public SpdImportStrategy(
        IStatusService statusService, 
        IApiClient client,
        IUnitOfWork unitOfWork,
        ISignService signService) : base(statusService, client, unitOfWork, signService)
    {
    }

    protected override byte[] GetResponseBlob(RequestMessageEntity request, byte[] response)
    {
        // The response is deserialized with no null or length check, unlike the correction
        // strategy, so it must hold a valid SpdResponse.
        var spdResponse = response.ToModel<SpdResponse>();
        var requestId = request.Content.ToModel<SpdRequestId>();
        // The status links to the request by DocumentNumber and records Sts105 with a local-time
        // timestamp. It stores the response as JSON in Meta and uses the same DocumentId that
        // GetApiId returns as RecordId.
        return new CommonStatus
        {
            ParentDocumentNumber = request.DocumentNumber,
            BankStatus = BankStatus.Sts105,
            CreateDateTime = DateTime.Now,
            Meta = spdResponse.ToJsonString(),
            RecordId = requestId.DocumentId
        }.ToBlob();
    }

    /// <summary>
    /// The id comes straight from the top-level DocumentId of the serialized request.
    /// </summary>
    protected override string GetApiId(byte[] request)
    {
        return request.ToModel<SpdRequestId>().DocumentId;
    }
}
