/*
 * Kinds of exchanged messages. UnknownType is zero and the default, and the other values number
 * upward implicitly from one.
 */
namespace CYRIBEX.TransitAgent.Integration.VtbMsb.Model
{
    public enum VtbMsbMessageType
    {
        UnknownType = 0,
        AuthRequest,
        AuthUserResponse,
        StatusRequest,
        StatusResponse,
        PreorderStatementRequest,
        StatementRequest,
        StatementResponse,
        PaymentRequest,
        GetAdapterUsersResponse,
    }
}
