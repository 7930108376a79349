/*
 * Tags what an adapter message carries, kept beside the byte payload in AdapterRequestContent.
 * Every member has an explicit number, so reordering lines is harmless but renumbering changes how
 * stored or transmitted integers are read.
 */
namespace CYRIBEX.TransitAgent.Common.Enums
{
    public enum AdapterRequestType
    {
        CommonRequest = 0,
        CommonResponse = 1,

        /// <summary>
        /// Most requests are followed by their reply at the next number; for example,
        /// AuthCodeUrlRequest is 2 and AuthCodeUrlResponse is 3.
        /// </summary>
        AuthCodeUrlRequest = 2,
        AuthCodeUrlResponse = 3,
        AuthCodeRequest = 4,
        AuthCodeResponse = 5,

        DocumentDiagnisticInfoRequest = 6,
        DocumentDiagnisticInfoResponse = 7,

        OrganizationCredentialsListRequest = 8,
        OrganizationCredentialsListResponse = 9,

        GetAdapterUsersRequest = 10,
        GetAdapterUsersResponse = 11,
        /// <summary>
        /// Delete has no paired response member.
        /// </summary>
        DeleteAdapterUsersRequest = 12,

        MessageStatusRequest = 13,
        MessageStatusResponse = 14,

        /// <summary>
        /// Single member between pairs, not part of a request/response pair.
        /// </summary>
        RequestError = 15,

        GetAapterPrimaryTokenRequest = 16,
        GetAapterPrimaryTokenResponse = 17,
        PrimaryTokenSignatureRequest = 18,
        PrimaryTokenSignatureResponse = 19,

        AttachmentsIdsRequest = 20,
        AttachmentsIdsResponse = 21,

        AuthTokenRequest = 22,
        AuthTokenResponse = 23,

        ExpiringCertificatesRequest = 24,
        ExpiringCertificatesResponse = 25,

        /// <summary>
        /// Requests with no response member: StatementRequest 26, MarkBankLettersAsRead 29,
        /// ServerTimestampRequest 32, CheckAccountExistRequest 33.
        /// </summary>
        StatementRequest = 26,

        OrganizationAccountsRequest = 27,
        OrganizationAccountsResponse = 28,

        MarkBankLettersAsRead = 29,

        DocumentMetadataRequest = 30,
        DocumentMetadataResponse = 31,

        ServerTimestampRequest = 32,

        CheckAccountExistRequest = 33,

        OrganizationCredentialsGetRequest = 34,
        OrganizationCredentialsGetResponse = 35,

        /// <summary>
        /// Create, update and delete have no dedicated response members.
        /// </summary>
        OrganizationCredentialsCreateRequest = 36,
        OrganizationCredentialsUpdateRequest = 37,
        OrganizationCredentialsDeleteRequest = 38,

        StatusRequestPeriodsGetRequest = 39,
        StatusRequestPeriodsGetResponse = 40,
        StatusRequestPeriodsUpdateRequest = 41,

        /// <summary>
        /// Empty OK reply to a request that returns no data.
        /// </summary>
        Success = 42,

        /// <summary>
        /// Separate value from MessageStatusResponse at 14; both are defined.
        /// </summary>
        MessageStatus = 43,
        /// <summary>
        /// Error reply to a message status request; the payload is RequestErrorContent.
        /// </summary>
        MessageStatusError = 44,
        /// <summary>
        /// Reply that carries a bank exchange message as its payload.
        /// </summary>
        TransitMessage = 45
    }
}
