/*
 * Credential errors that get a default code when none is given, plus factories for a missing or
 * duplicate client id.
 */
namespace CYRIBEX.TransitAgent.Adapter.Exceptions
{
    public class OrganizationCredentialsException : AdapterException
    {
        public OrganizationCredentialsException(string message, string code = null) : base(message, code ?? "adapter.organizationCredentials.error") 
        { 
        }

        /// <summary>
        /// NotFound and Duplicate put the quoted client id in the Russian message and set their
        /// own, more specific codes.
        /// </summary>
        public static OrganizationCredentialsException NotFound(string clientId)
        {
            return new OrganizationCredentialsException($"Учетные данные с идентификатором \"{clientId}\" не найдены", 
                "adapter.organizationCredentials.notFound");
        }

        public static OrganizationCredentialsException Duplicate(string clientId)
        {
            return new OrganizationCredentialsException($"Учетные данные с идентификатором \"{clientId}\" уже существуют", 
                "adapter.organizationCredentials.duplicate");
        }
    }
}
