/*
 * Imports SVO payment documents through BaseImportStrategy. It supplies the SVO payment endpoint,
 * the request and response message types, message status D6 and error status Sts104. Its four
 * services go unchanged to the base constructor. GetApiId pulls the nested Document.Id from a
 * serialized SvoRequestId. GetResponseBlob packs the SvoResponse into a CommonStatus blob tied to
 * the request.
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
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Svo;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Common;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Spd;
using CYRIBEX.TransitAgent.Adapter.Enums;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Strategies.Documents;

public class SvoImportStrategy : BaseImportStrategy
{
    public override string Endpoint => EndPoints.SVO_PAYMENT;

    public override BrasaTroMessageType MessageType => BrasaTroMessageType.BrasaTro_SvoRequest;

    public override BrasaTroMessageType ResponseMessageType => BrasaTroMessageType.BrasaTro_SvoResponse;

    public override MessageStatus MessageStatus => MessageStatus.D6;

    public override BankStatus ErrorStatus => BankStatus.Sts104;

    protected override ILogger Log => Serilog.Log.ForContext<SvoImportStrategy>();

    public SvoImportStrategy(
        IStatusService statusService, 
        IApiClient client,
        IUnitOfWork unitOfWork,
        ISignService signService) : base(statusService, client, unitOfWork, signService)
    {
    }

    protected override byte[] GetResponseBlob(RequestMessageEntity request, byte[] response)
    {
        // The response is deserialized with no null or length check, so it must hold a valid
        // SvoResponse.
        var svoResponse = response.ToModel<SvoResponse>();
        var requestId = request.Content.ToModel<SvoRequestId>();
        // The status links to the request by DocumentNumber and records Sts105 with a local-time
        // timestamp. It stores the response as JSON in Meta and uses the request's Document.Id as
        // RecordId.
        return new CommonStatus
        {
            ParentDocumentNumber = request.DocumentNumber,
            BankStatus = BankStatus.Sts105,
            CreateDateTime = DateTime.Now,
            Meta = svoResponse.ToJsonString(),
            RecordId = requestId.Document.Id
        }.ToBlob();
    }

    /// <summary>
    /// This returns the same Document.Id that GetResponseBlob writes as RecordId, so both values
    /// agree for one request.
    /// </summary>
    protected override string GetApiId(byte[] request)
    {
        return request.ToModel<SvoRequestId>().Document.Id;
    }
}
