/*
 * Caches certificate thumbprints keyed by store location, store name and serial number, with each
 * entry expiring a fixed TTL after it is written. Set, TryGet and Invalidate all build the same
 * key through BuildKey, so a null location or a blank serial makes reads miss and writes do
 * nothing. Expired entries are removed only when TryGet finds them, and the clock can be injected
 * to control expiry.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Serilog;

namespace CYRIBEX.TransitAgent.Security.CryptoPro
{
    /// <summary>
    ///     Кэш Thumbprint'ов сертификатов с явным TTL.
    /// </summary>
    internal sealed class CertificateThumbprintCache
    {
        public static readonly TimeSpan DefaultTtl = TimeSpan.FromMinutes(10);

        private readonly ConcurrentDictionary<string, Entry> _entries =
            new ConcurrentDictionary<string, Entry>(StringComparer.Ordinal);

        /// <summary>
        ///     Сбрасывает все записи.
        /// </summary>
        public void Clear()
        {
            _entries.Clear();
        }

        private readonly TimeSpan _ttl;
        private readonly Func<DateTime> _clock;

        public CertificateThumbprintCache()
            : this(DefaultTtl)
        {
        }

        internal CertificateThumbprintCache(TimeSpan ttl, Func<DateTime>? clock = null)
        {
            // A zero or negative TTL would expire each entry as it is written, so it is rejected.
            if (ttl <= TimeSpan.Zero)
            {
                throw new ArgumentOutOfRangeException(nameof(ttl), ttl, "TTL must be positive");
            }

            _ttl = ttl;
            _clock = clock ?? (() => DateTime.UtcNow);
        }

        /// <summary>Количество живых (не устаревших) записей.</summary>
        public int Count
        {
            get
            {
                var now = _clock();
                // Skips expired entries without removing them from the dictionary.
                return _entries.Values.Count(e => e.ExpiresAt > now);
            }
        }

        public bool TryGet(CertificateLocation location, string serialNumber, out string? thumbprint)
        {
            thumbprint = null;
            var key = BuildKey(location, serialNumber);
            if (key == null || !_entries.TryGetValue(key, out var entry))
            {
                return false;
            }

            // An entry whose expiry equals the current time counts as expired: with a 10-minute
            // TTL, an entry set at time T misses at T + 10 min and is removed here.
            if (entry.ExpiresAt <= _clock())
            {
                _entries.TryRemove(key, out _);
                return false;
            }

            thumbprint = entry.Thumbprint;
            return true;
        }

        public void Set(CertificateLocation location, string serialNumber, string thumbprint)
        {
            var key = BuildKey(location, serialNumber);
            if (key == null)
            {
                return;
            }

            // A blank thumbprint removes the key instead of caching an empty value.
            if (string.IsNullOrWhiteSpace(thumbprint))
            {
                _entries.TryRemove(key, out _);
                return;
            }

            // Overwrites any existing entry and restarts its TTL from the current clock value.
            _entries[key] = new Entry(thumbprint, _clock() + _ttl);
        }

        public void Invalidate(CertificateLocation location, string serialNumber)
        {
            var key = BuildKey(location, serialNumber);
            if (key != null)
            {
                _entries.TryRemove(key, out _);
            }
        }

        internal static string? BuildKey(CertificateLocation location, string serialNumber)
        {
            if (location == null || string.IsNullOrWhiteSpace(serialNumber))
            {
                return null;
            }

            // Enum names are used through the G format; for location CurrentUser, store My and
            // serial " ab12 " the key is "CurrentUser|My|AB12", so serials that differ only in
            // case or outer spaces share one entry.
            return $"{location.Location:G}|{location.Store:G}|{serialNumber.Trim().ToUpperInvariant()}";
        }

        private readonly struct Entry
        {
            public Entry(string thumbprint, DateTime expiresAt)
            {
                Thumbprint = thumbprint;
                ExpiresAt = expiresAt;
            }

            public string Thumbprint { get; }

            public DateTime ExpiresAt { get; }
        }
    }
}
