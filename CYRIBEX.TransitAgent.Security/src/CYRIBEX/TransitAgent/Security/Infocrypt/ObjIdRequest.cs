namespace CYRIBEX.TransitAgent.Security.Infocrypt
{
    /// <summary>
    /// obj_type selects the object kind; GetCertIdsAsync sends 0 to list certificates.
    /// </summary>
    internal sealed class ObjIdRequest : InfocryptRequest
    {
        public override string QueryId => "GET_OBJ_LIST_ID";

        [InfocryptField("obj_type")]
        public int ObjType { get; set; }
    }
}
