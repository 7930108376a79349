/*
 * Holds relative API paths as string constants. Most come in pairs of a submit path and its
 * matching status or result path, and nothing here joins them to a base address.
 */
namespace CYRIBEX.TransitAgent.Integration.GardeRen.Middleware.Consts
{
    public static class EndPoints
    {
        /// <summary>
        /// Unlike every other path in this class, this one has no leading slash, so it may combine
        /// differently with a base address.
        /// </summary>
        public const string COMPANY = "api/v1/company";

        public const string CREATE_AND_SUBMIT_PAYROLL = "/api/v1/salary/payment-registry/create-submit";

        public const string CREATE_AND_SUBMIT_PAYROLL_RESULT =
            "/api/v1/salary/payment-registry/create-submit/result";

        public const string SEND_TO_PAYMENT_PAYROLL = "/api/v1/payment/payment-registry/pay";

        /// <summary>
        /// The submit path sits under the payment prefix, but this result path sits under the
        /// salary prefix.
        /// </summary>
        public const string SEND_TO_PAYMENT_PAYROLL_RESULT = "/api/v1/salary/payment-registry";

        public const string PAYMENTS = "/api/v1/payment/ruble-transfer/pay";

        /// <summary>
        /// This is also the prefix of the payroll pay path and of the ruble transfer path.
        /// </summary>
        public const string PAYMENTS_STATUS = "/api/v1/payment";

        public const string STATEMENT = "/api/v1/statement";

        public const string FILES = "/api/v1/files";

        public const string CURRENCY_CONTRACT_REG =
            "/api/v1/currency/contracts/openapi/registration";

        public const string CURRENCY_CONTRACT_AMENDENT =
            "/api/v1/currency/contracts/openapi/amendment";

        public const string CURRENCY_CONTRACT_CLOSE =
            "/api/v1/currency/contracts/openapi/deregistration";

        /// <summary>
        /// The status path uses version 2, while registration, amendment and deregistration above
        /// use version 1.
        /// </summary>
        public const string CURRENCY_CONTRACT_STATUS =
            "/api/v2/currency/contracts/applications/openapi/status";

        public const string PAYMENT_REGISTRY = "/api/v1/payments-orders/payments-by-requisites/submit";

        public const string PAYMENT_REGISTRY_STATUS = "/api/v1/payments-orders/payments-by-requisites/statuses";

        public const string SPD_ENDPOINT = "/api/v2/openapi/reference";

        public const string SPD_CORRECTION_ENDPOINT = "/api/v2/openapi/amendment";

        public const string SPD_STATUS_ENDPOINT = "/api/v2/openapi/reference/status";

        public const string CURRENCY_PAYMENT = "/api/v2/currency/openapi/payment";

        public const string CURRENCY_PAYMENT_STATUS = "/api/v2/currency/openapi/payment/status";

        public const string RSTS_PAYMENT = "/api/v1/currency/order";

        public const string RSTS_PAYMENT_STATUS = "/api/v1/currency/order/status";

        public const string SVO_PAYMENT = "/api/v2/currency/foreign-exchange-transaction";

        /// <summary>
        /// The status path is on version 1 while the submit path above is on version 2, so the two
        /// cannot be derived from each other by a suffix.
        /// </summary>
        public const string SVO_PAYMENT_STATUS = "/api/v1/currency/foreign-exchange-transaction/status";

        /// <summary>
        /// This is the only path on version 3.
        /// </summary>
        public const string ORGANIZATION_ACCOUNTS = "/api/v3/bank-accounts";
        /// <summary>
        /// The mail paths use an internal prefix instead of the public versioned ones. The
        /// outgoing-letter constant points at the path ending in incoming.
        /// </summary>
        public const string OUTGOING_BANK_LETTER = "/api/internal/v1/mails/incoming";
        public const string INCOMING_BANK_LETTER = "/api/internal/v1/mails/unread";
        public const string INCOMING_BANK_LETTER_MARK_READ = "/api/internal/v1/mails/read";
    }
}
