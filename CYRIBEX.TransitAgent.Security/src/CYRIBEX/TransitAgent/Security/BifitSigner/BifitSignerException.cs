/*
 * Exception raised when the signer service reports an error. It keeps the service's code and
 * message beside a readable description.
 */
using CYRIBEX.TransitAgent.Security.BifitSigner.Rest.Models;

namespace CYRIBEX.TransitAgent.Security.BifitSigner;

public class BifitSignerException : Exception
{
    public int BifitCode { get; set; }

    public string BifitMessage { get; set; }

    /// <summary>
    /// The error argument is read directly, so it must not be null.
    /// </summary>
    public BifitSignerException(string message, Error error) : base(message)
    {
        BifitCode = error.Code;
        BifitMessage = error.Message;
    }
}
