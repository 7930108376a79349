/*
 * Read-only settings for a transit terminal. They give the inbox, outbox, sent, processed and
 * error folder paths, a working directory, a person code and an optional start date.
 */
namespace CYRIBEX.TransitAgent.Common.Interfaces
{
    public interface ITransitTerminalConfig
    {
        public string InboxPath { get; }

        public string OutboxPath { get; }

        public string SentPath { get; }

        public string ProcessedPath { get; }

        public string ErrorPath { get; }

        public string PersonCode { get; }

        public DateTime? DateFrom { get; }

        public string WorkingDirectory { get; }
    }
}
