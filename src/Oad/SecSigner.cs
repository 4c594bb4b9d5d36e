using System.IO;
using System.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Utilities.Encoders;

namespace BTool.Oad
{
    /// <summary>
    /// Signs images with ECDSA P-256 over SHA-256, keys read from PEM files. The numbers of the
    /// signature and key are stored little-endian, 32 bytes each, like every field of the header.
    /// </summary>
    public static class SecSigner
    {
        private const string moduleName = "SecSigner";
        private const int NumberLength = 32;

        // Public key (uncompressed point) of the pair that ships beside the program.
        private const string DefaultPublicKey = "0473C932DD905E0864983F663A988AE4E216CBE08AE80150A5AE925A31CC06BEE1"
            + "666BD0FAC245CEFF89840FFB84527E43968F584E2CFD8B01CD0426349293AA6D";

        /// <summary>
        /// True when public.pem holds the default public key.
        /// </summary>
        public static bool UsingDefaultKeys
        {
            get
            {
                return File.Exists("public.pem")
                    && Hex.ToHexString(ReadPublicKey("public.pem").Q.GetEncoded(false)).ToUpperInvariant() == DefaultPublicKey;
            }
        }

        /// <summary>
        /// Signs SHA-256(data) with the private key in keyFile; returns r then s.
        /// </summary>
        public static byte[] GetECDsaSha64Signature(byte[] data, string keyFile)
        {
            ECDsaSigner signer = new ECDsaSigner(new HMacDsaKCalculator(new Sha256Digest()));
            signer.Init(true, ReadPrivateKey(keyFile));
            BigInteger[] rs = signer.GenerateSignature(Sha256(data));
            return LittleEndian(rs[0]).Concat(LittleEndian(rs[1])).ToArray();
        }

        /// <summary>
        /// The first 8 bytes of SHA-256 over the public key's x then y.
        /// </summary>
        public static byte[] GetSignerInfo(string keyFile)
        {
            ECPublicKeyParameters key = ReadPublicKey(keyFile);
            byte[] xy = LittleEndian(key.Q.AffineXCoord.ToBigInteger()).Concat(LittleEndian(key.Q.AffineYCoord.ToBigInteger())).ToArray();
            return Sha256(xy).Take((int)ImageHdr.SignerInfoLength).ToArray();
        }

        private static byte[] Sha256(byte[] data)
        {
            Sha256Digest digest = new Sha256Digest();
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.BlockUpdate(data, 0, data.Length);
            digest.DoFinal(hash, 0);
            return hash;
        }

        private static byte[] LittleEndian(BigInteger value)
        {
            return Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(NumberLength, value).Reverse().ToArray();
        }

        private static object ReadPem(string keyFile)
        {
            using (StreamReader reader = new StreamReader(keyFile))
            {
                return new PemReader(reader).ReadObject();
            }
        }

        private static ECPrivateKeyParameters ReadPrivateKey(string keyFile)
        {
            // "EC PRIVATE KEY" files give the key pair, "PRIVATE KEY" files the key alone.
            object pem = ReadPem(keyFile);
            AsymmetricCipherKeyPair keyPair = pem as AsymmetricCipherKeyPair;
            return (ECPrivateKeyParameters)(keyPair != null ? keyPair.Private : pem);
        }

        private static ECPublicKeyParameters ReadPublicKey(string keyFile)
        {
            return (ECPublicKeyParameters)ReadPem(keyFile);
        }
    }
}
