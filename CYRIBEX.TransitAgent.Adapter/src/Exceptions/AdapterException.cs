/*
 * Abstract base for adapter errors that carries an optional string Code alongside the message.
 */
namespace CYRIBEX.TransitAgent.Adapter.Exceptions
{
    public abstract class AdapterException : Exception
    {
        public string Code { get; }

        protected AdapterException(string message, string code = null) : base(message)
        {
            Code = code;
        }
    }
}
