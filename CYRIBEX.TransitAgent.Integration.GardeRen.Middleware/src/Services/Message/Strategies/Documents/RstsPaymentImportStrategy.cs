/*
 * Imports RSTS payment documents through BaseImportStrategy. It supplies the RSTS payment
 * endpoint, the request and response message types, message status D6 and error status Sts104. Its
 * four services go unchanged to the base constructor. Beyond those settings it implements two
 * hooks that turn bytes into models. GetApiId pulls the document id out of a serialized
 * RstsPaymentRequestId. GetResponseBlob packs the RstsPaymentResponse into a CommonStatus blob.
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
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Rsts;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;
using CYRIBEX.TransitAgent.Adapter.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

public class RstsPaymentImportStrategy : BaseImportStrategy
{
    public override string Endpoint => EndPoints.RSTS_PAYMENT;

    public override BrasaTroMessageType MessageType => BrasaTroMessageType.BrasaTro_RstsPaymentRequest;

    public override BrasaTroMessageType ResponseMessageType => BrasaTroMessageType.BrasaTro_RstsPaymentResponse;

    public override MessageStatus MessageStatus => MessageStatus.D6;

    public override BankStatus ErrorStatus => BankStatus.Sts104;

    /// <summary>
    /// This property is expression-bodied, so each access calls ForContext and builds a new logger
    /// tagged with this type.
    /// </summary>
    protected override ILogger Log => Serilog.Log.ForContext<RstsPaymentImportStrategy>();

    public RstsPaymentImportStrategy(
        IStatusService statusService, 
        IApiClient client,
        IUnitOfWork unitOfWork,
        ISignService signService) : base(statusService, client, unitOfWork, signService)
    {
    }

    /// <summary>
    /// Deserializes both the raw response and the stored request content, then serializes a
    /// CommonStatus tied to the request's DocumentNumber. response is read with no length check, so
    /// it must hold a valid RstsPaymentResponse. Meta keeps that response re-serialized as JSON,
    /// and CreateDateTime uses local time.
    /// </summary>
    protected override byte[] GetResponseBlob(RequestMessageEntity request, byte[] response)
    {
        var rstsResponse = response.ToModel<RstsPaymentResponse>();
        var requestId = request.Content.ToModel<RstsPaymentRequestId>();
        return new CommonStatus
        {
            ParentDocumentNumber = request.DocumentNumber,
            BankStatus = BankStatus.Sts105,
            CreateDateTime = DateTime.Now,
            Meta = rstsResponse.ToJsonString(),
            RecordId = requestId.Document.Id
        }.ToBlob();
    }

    /// <summary>
    /// Reads the same Document.Id that GetResponseBlob stores as RecordId, so both values agree for
    /// one request.
    /// </summary>
    protected override string GetApiId(byte[] request)
    {
        return request.ToModel<RstsPaymentRequestId>().Document.Id;
    }
}
