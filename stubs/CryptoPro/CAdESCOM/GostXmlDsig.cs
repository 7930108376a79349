// Part of the managed stand-in for the provider's COM classes: the GOST XML-DSig algorithms
// (cpxmlsec URIs) made known to System.Security.Cryptography.Xml, computed with BouncyCastle.
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;

namespace CAdESCOM
{
    internal static class GostXmlDsig
    {
        private const string Prefix = "urn:ietf:params:xml:ns:cpxmlsec:algorithms:";

        private static readonly Lazy<bool> Registered = new(() =>
        {
            CryptoConfig.AddAlgorithm(typeof(Gost3411_94Hash), Prefix + "gostr3411");
            CryptoConfig.AddAlgorithm(typeof(Gost3411_2012_256Hash), Prefix + "gostr34112012-256");
            CryptoConfig.AddAlgorithm(typeof(Gost3411_2012_512Hash), Prefix + "gostr34112012-512");
            CryptoConfig.AddAlgorithm(typeof(Gost2001SignatureDescription), Prefix + "gostr34102001-gostr3411");
            CryptoConfig.AddAlgorithm(typeof(Gost2012_256SignatureDescription), Prefix + "gostr34102012-gostr34112012-256");
            CryptoConfig.AddAlgorithm(typeof(Gost2012_512SignatureDescription), Prefix + "gostr34102012-gostr34112012-512");
            return true;
        });

        internal static void Register() => _ = Registered.Value;
    }

    /// <summary>
    /// A BouncyCastle key seen as an AsymmetricAlgorithm, as SignedXml takes keys.
    /// </summary>
    public sealed class GostKey : AsymmetricAlgorithm
    {
        internal GostKey(AsymmetricKeyParameter key) => Key = key;

        internal AsymmetricKeyParameter Key { get; }
    }

    public abstract class BouncyCastleHash : HashAlgorithm
    {
        private readonly IDigest _digest;

        protected BouncyCastleHash(IDigest digest)
        {
            _digest = digest;
            HashSizeValue = digest.GetDigestSize() * 8;
        }

        public override void Initialize() => _digest.Reset();

        protected override void HashCore(byte[] array, int ibStart, int cbSize) => _digest.BlockUpdate(array, ibStart, cbSize);

        protected override byte[] HashFinal()
        {
            var result = new byte[_digest.GetDigestSize()];
            _digest.DoFinal(result, 0);
            return result;
        }
    }

    public sealed class Gost3411_94Hash : BouncyCastleHash
    {
        public Gost3411_94Hash() : base(new Gost3411Digest()) { }
    }

    public sealed class Gost3411_2012_256Hash : BouncyCastleHash
    {
        public Gost3411_2012_256Hash() : base(new Gost3411_2012_256Digest()) { }
    }

    public sealed class Gost3411_2012_512Hash : BouncyCastleHash
    {
        public Gost3411_2012_512Hash() : base(new Gost3411_2012_512Digest()) { }
    }

    /// <summary>
    /// GOST R 34.10 signature over a hash: s || r, each as long as the hash (RFC 4491 layout).
    /// </summary>
    public abstract class GostSignatureDescription<THash> : SignatureDescription where THash : HashAlgorithm, new()
    {
        protected GostSignatureDescription()
        {
            KeyAlgorithm = typeof(GostKey).AssemblyQualifiedName;
            DigestAlgorithm = typeof(THash).AssemblyQualifiedName;
        }

        public override HashAlgorithm CreateDigest() => new THash();

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key) => new Formatter { Key = ((GostKey)key).Key };

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key) => new Deformatter { Key = ((GostKey)key).Key };

        private sealed class Formatter : AsymmetricSignatureFormatter
        {
            public AsymmetricKeyParameter Key { get; set; } = null!;

            public override void SetKey(AsymmetricAlgorithm key) => Key = ((GostKey)key).Key;

            public override void SetHashAlgorithm(string strName) { }

            public override byte[] CreateSignature(byte[] rgbHash)
            {
                var signer = new ECGost3410Signer();
                signer.Init(true, new ParametersWithRandom(Key, GostAlgorithms.Random));
                var rs = signer.GenerateSignature(rgbHash);
                var size = rgbHash.Length;
                var result = new byte[2 * size];
                var s = rs[1].ToByteArrayUnsigned();
                var r = rs[0].ToByteArrayUnsigned();
                s.CopyTo(result, size - s.Length);
                r.CopyTo(result, 2 * size - r.Length);
                return result;
            }
        }

        private sealed class Deformatter : AsymmetricSignatureDeformatter
        {
            public AsymmetricKeyParameter Key { get; set; } = null!;

            public override void SetKey(AsymmetricAlgorithm key) => Key = ((GostKey)key).Key;

            public override void SetHashAlgorithm(string strName) { }

            public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature)
            {
                var size = rgbSignature.Length / 2;
                var s = new BigInteger(1, rgbSignature, 0, size);
                var r = new BigInteger(1, rgbSignature, size, size);
                var signer = new ECGost3410Signer();
                signer.Init(false, Key);
                return signer.VerifySignature(rgbHash, r, s);
            }
        }
    }

    public sealed class Gost2001SignatureDescription : GostSignatureDescription<Gost3411_94Hash> { }

    public sealed class Gost2012_256SignatureDescription : GostSignatureDescription<Gost3411_2012_256Hash> { }

    public sealed class Gost2012_512SignatureDescription : GostSignatureDescription<Gost3411_2012_512Hash> { }
}
