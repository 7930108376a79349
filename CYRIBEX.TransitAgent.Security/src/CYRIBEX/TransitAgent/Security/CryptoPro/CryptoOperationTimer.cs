using System;
using System.Diagnostics;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.CryptoPro
{
    /// <summary>
    ///     Измеряет длительность криптографической операции и пишет её в лог на <see cref="Dispose" />.
    ///     Ошибка, возникшая внутри <c>using</c>-блока, обрывает операцию исключением: <see cref="Dispose" />
    ///     отрабатывает в любом случае, так что прерванная операция всё равно попадает в лог.
    /// </summary>
    internal sealed class CryptoOperationTimer : IDisposable
    {
        private static readonly ILogger Log = Serilog.Log.ForContext<CryptoOperationTimer>();

        private readonly string _operationName;

        private readonly Stopwatch _stopwatch;

        /// <summary>
        /// The stopwatch starts at construction, so time spent before entering the using block is
        /// included.
        /// </summary>
        public CryptoOperationTimer(string operationName)
        {
            _operationName = operationName;
            _stopwatch = Stopwatch.StartNew();
        }

        public void Dispose()
        {
            _stopwatch.Stop();
            // Logs the same message whether the block completed or threw; elapsed time is whole
            // milliseconds.
            Log.Information(
                "{OperationName} completed in {ElapsedMs} ms",
                _operationName,
                _stopwatch.ElapsedMilliseconds);
        }
    }
}
