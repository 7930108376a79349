/*
 * Lists the kinds of message exchanged with the bank, used to tag RaiffeisenExchangeMessage and
 * the status request content.
 */
namespace CYRIBEX.TransitAgent.Integration.RaiffeisenbankApi.Model.Enums
{
    public enum RaiffeisenMessageType
    {
        /// <summary>
        /// First member, so its value is zero and an unset field of this type reads as UnknownType.
        /// </summary>
        UnknownType,
        AuthCodeRequest,
        AuthUserResponse,
        StatusRequest,
        StatusResponse,
        StatementRequest,
        StatementResponse,
        PaymentRequest,
        GetAdapterUsersResponse,
        CurrencyPaymentRequest,
        Status,
        GetFullPaymentStatusRequest,
        GetCurrencyPaymentStatusRequest,
        GetPaymentStatusResponse
    }
}
