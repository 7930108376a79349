/*
 * Gives a gRPC handler a cancellation token that fires a set time after the call's deadline, or
 * after now when the call has none. The token is cancelled when the scope is disposed.
 */
using Grpc.Core;
using System;
using System.Threading;

namespace CYRIBEX.TransitAgent.Adapter.Extensions
{
    public static class ServerCallContextExtensions
    {
        public static DeadlineExtendedScope CreateExtendedDeadlineScope(
            this ServerCallContext context,
            TimeSpan extendBy)
        {
            return new DeadlineExtendedScope(context, extendBy);
        }
    }

    public class DeadlineExtendedScope : IDisposable
    {
        private readonly CancellationTokenSource _cts;

        public DeadlineExtendedScope(ServerCallContext context, TimeSpan extendBy)
        {
            // DateTime.MaxValue marks a call with no deadline, and adding to it would overflow.
            // For a deadline 5 s away and extendBy of 30 s, span is about 35 s.
            var span = (context.Deadline == DateTime.MaxValue
                ? DateTime.UtcNow.Add(extendBy)
                : context.Deadline.Add(extendBy)) - DateTime.UtcNow;

            // A span that is already past gives a source that is cancelled at once.
            _cts = span > TimeSpan.Zero
                ? new CancellationTokenSource(span)
                : new CancellationTokenSource(TimeSpan.Zero);
        }

        public CancellationToken Token => _cts.Token;

        public void Dispose()
        {
            _cts.Cancel();
            _cts.Dispose();
        }
    }
}
