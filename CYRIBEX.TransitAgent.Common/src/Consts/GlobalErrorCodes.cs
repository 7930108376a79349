/*
 * Shared dot-separated error code strings. Callers match these exact texts, so changing a value
 * breaks any code or stored data that compares against the old string.
 */
namespace CYRIBEX.TransitAgent.Common.Consts
{
    public static class GlobalErrorCodes
    {
        public const string AdapterSberbankHttpClientTlsCertificateError =
            "adapter.sberbank.httpClient.tls.certificate.error";

        public const string AdapterSberbankClientSecretExpired =
            "adapter.sberbank.clientSecret.expired";

        public const string TerminalRejectionReason =
            "terminal.rejectionReason";

        /// <summary>
        /// Error, not-found and duplicate cases for organization credentials are separate codes so
        /// each can be handled on its own.
        /// </summary>
        public const string AdapterOrganizationCredentialsError =
            "adapter.organizationCredentials.error";

        public const string AdapterOrganizationCredentialsNotFound =
            "adapter.organizationCredentials.notFound";

        public const string AdapterOrganizationCredentialsDuplicate =
            "adapter.organizationCredentials.duplicate";
    }
}
