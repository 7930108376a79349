// Stand-in for the CAdESCOM CPHashedData COM class: hashing (GOST R 34.11 with BouncyCastle).
using System;

namespace CAdESCOM
{
    public sealed class CPHashedData : ICPHashedData
    {
        private Org.BouncyCastle.Crypto.IDigest? _digest;
        private byte[]? _value;

        public CAPICOM.CAPICOM_HASH_ALGORITHM Algorithm { get; set; }

        public CADESCOM_CONTENT_ENCODING_TYPE DataEncoding { get; set; }

        /// <summary>
        /// Adds data to the hash; several calls hash the data one after the other.
        /// </summary>
        public void Hash(string newVal)
        {
            _digest ??= GostAlgorithms.Digest((int)Algorithm);
            var data = GostAlgorithms.Decode(newVal, DataEncoding);
            _digest.BlockUpdate(data, 0, data.Length);
            _value = null;
        }

        /// <summary>
        /// The hash as upper-case hex.
        /// </summary>
        public string Value
        {
            get
            {
                if (_value == null)
                {
                    _digest ??= GostAlgorithms.Digest((int)Algorithm);
                    _value = new byte[_digest.GetDigestSize()];
                    _digest.DoFinal(_value, 0);
                }

                return Convert.ToHexString(_value);
            }
        }
    }
}
