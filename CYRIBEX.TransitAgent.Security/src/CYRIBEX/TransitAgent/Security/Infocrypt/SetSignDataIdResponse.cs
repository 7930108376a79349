namespace CYRIBEX.TransitAgent.Security.Infocrypt 
{
    /// <summary>
    /// AcceptedBase64Length is kept as a string and is never parsed here.
    /// </summary>
    internal sealed class SetSignDataIdResponse : InfocryptResponse
    {
        [InfocryptField("data_length")]
        public int DataLength { get; set; }

        [InfocryptField("accepted_b64_length")]
        public string AcceptedBase64Length { get; set; }
    }
}
