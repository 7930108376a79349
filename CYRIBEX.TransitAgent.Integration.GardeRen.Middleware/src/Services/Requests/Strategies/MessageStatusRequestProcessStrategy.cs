/*
 * Answers an adapter request for a message's status. It deserializes the payload, resolves the
 * user by hash, and runs a status processor chosen by message type against a new status request
 * and a new request message record. Whatever the outcome, it updates the record's status, adds the
 * record and saves the unit of work. It then replies with either error content or a transit
 * message that carries the record's response content.
 */
using CYRIBEX.TransitAgent.Adapter.Enums;
using CYRIBEX.TransitAgent.Common.Contracts.Adapter;
using CYRIBEX.TransitAgent.Common.Enums;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Http.Exceptions;
using CYRIBEX.TransitAgent.Adapter.Interfaces;
using CYRIBEX.TransitAgent.Common.Extensions;
using CYRIBEX.TransitAgent.Common.Interfaces;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Entities;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Database.Repositories;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Extensions;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Message.Status.Processors;
using CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Status;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Adapter.Requests;
using CYRIBEX.TransitAgent.Integration.GardeRen.Model.Enums;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Services.Requests.Strategies;

/// <summary>
/// Keeps no per-request state in fields, so each call builds its own entities and shares only the
/// injected unit of work, status service and processors.
/// </summary>
public class MessageStatusRequestProcessStrategy : IRequestProcessStrategy
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly IStatusService _statusService;
    /// <summary>
    /// GetStatusStrategy searches this set using the request's message type.
    /// </summary>
    private readonly IEnumerable<IStatusRequestProcessor> _processors;
    private readonly ILogger _log = Log.ForContext<MessageStatusRequestProcessStrategy>();

    public MessageStatusRequestProcessStrategy(IUnitOfWork unitOfWork, IStatusService statusService, IEnumerable<IStatusRequestProcessor> processors)
    {
        _unitOfWork = unitOfWork ?? throw new ArgumentNullException(nameof(unitOfWork));
        _statusService = statusService ?? throw new ArgumentNullException(nameof(statusService));
        _processors = processors ?? throw new ArgumentNullException(nameof(processors));
    }

    public AdapterRequestType Type => AdapterRequestType.MessageStatus;

    public async Task<IAdapterRequestContent> ExecuteAsync(byte[] content, CancellationToken cancellationToken = default)
    {
        var contentModel = content.ToModel<MessageStatusRequestContent>();
        var user = await _unitOfWork.UserRepository.GetEntityAsync(e => e.Hash == contentModel.UserHash, cancellationToken: cancellationToken);

        // An unknown hash returns before any entity is created, so nothing is saved for it.
        if (user == null)
        {
            return new AdapterRequestContent
            {
                Type = AdapterRequestType.MessageStatusError,
                Content = new RequestErrorContent
                {
                    Error = $"Не найден пользователь для запроса статуса"
                }.ToBlob()
            };
        }

        string error = null;
        var requestStatus = MessageStatus.Success;

        // Creation and next-request times start equal. This method passes the entity only to the
        // processor and does not add it to a repository itself.
        var statusRequest = new StatusRequestEntity
        {
            UserId = user.Id,
            ExternalId = contentModel.ExternalId,
            MessageType = contentModel.Type,
            ApiId = contentModel.ApiId,
            CreateDateTime = DateTime.Now,
            NextRequestDateTime = DateTime.Now,
            PaymentsInRegistry = contentModel.PaymentsInRegistry
        };

        var requestEntity = RequestMessageEntity.CreateDefault(BrasaTroMessageType.Status, user.Id, contentModel.ExternalId);
        try
        {
            // The processor call gets no cancellation token. Any exception it throws is caught
            // below and becomes a Failed status instead of propagating.
            await _processors.GetStatusStrategy(statusRequest.MessageType).ExecuteAsync(statusRequest, requestEntity, statusRequest.UserId);
        }
        catch (Exception e)
        {
            // A 404 response is logged at information level and every other exception at error
            // level. Both end as Failed, with the exception message kept as the error text.
            if (e is HttpResponseException { HttpStatusCode: HttpStatusCode.NotFound })
            {
                _log.Information("Not found document with {ExternalId}", statusRequest.ExternalId);
            }
            else
            {
                _log.Error(e, "Error status request with {ExternalId}, detail: {Message}", statusRequest.ExternalId, e.Message);
            }

            requestStatus = MessageStatus.Failed;
            error = e.Message;
        }
        finally
        {
            // Runs after both success and failure, so each request that reaches the processor
            // leaves a saved request message with its final status. CancellationToken.None means a
            // cancelled caller cannot stop the add.
            await _statusService.UpdateRequestStatusAsync(requestEntity, requestStatus, description: error);
            await _unitOfWork.RequestMessageRepository.AddAsync(requestEntity, CancellationToken.None);
            await _unitOfWork.SaveAsync();
        }

        // A failure returns the caught exception's message, not the fixed text used when the user
        // is missing.
        if (requestStatus == MessageStatus.Failed)
        {
            return new AdapterRequestContent
            {
                Type = AdapterRequestType.MessageStatusError,
                Content = new RequestErrorContent
                {
                    Error = error
                }.ToBlob()
            };
        }

        // A successful status is forwarded as a transit message of type BrasaTroStatus carrying the
        // raw response content, keyed by the external id and user hash.
        return new AdapterRequestContent
        {
            Type = AdapterRequestType.TransitMessage,
            Content = new BrasaTroExchangeMessage
            {
                DocumentNumber = contentModel.ExternalId,
                MessageType = BrasaTroMessageType.BrasaTroStatus,
                UserHash = contentModel.UserHash,
                MessageContent = requestEntity.Response.Content
            }.ToBlob()
        };
    }
}
