/*
 * Handles the organization's P-256 (secp256r1) keys with BouncyCastle. GenerateOrganizationKeyPair
 * writes a new pair as two PEM files in the current directory. ParsePrivateKey reads a private key
 * back, and ECDSASign signs text with it. GenerateEmployeeId derives a hex id from the
 * organization id and an email. Each key step is logged and also shown on the console.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;
using Xtractor.Logging;
using Xtractor.Utils;

namespace Xtractor.Cryptography
{
    internal class XtractorCryptography
    {
        private readonly XtractorLogMessage _xtractorLogMessage;
        private readonly GenerateConsoleMessage _generateConsoleMessage;

        internal XtractorCryptography(XtractorLogMessage xtractorLogMessage,
            GenerateConsoleMessage generateConsoleMessage)
        {
            _xtractorLogMessage = xtractorLogMessage;
            _generateConsoleMessage = generateConsoleMessage;
        }

        internal void GenerateOrganizationKeyPair(string organizationName)
        {
            _xtractorLogMessage.DebugLog(DebugMessage.GeneratingOrganizationKeyPair, organizationName);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.GeneratingOrganizationKeyPair, organizationName);

            var keyPairGenerator = new ECKeyPairGenerator();
            // SecureRandom supplies the randomness; secp256r1 is the NIST P-256 curve.
            keyPairGenerator.Init(new ECKeyGenerationParameters(SecObjectIdentifiers.SecP256r1, new SecureRandom()));
            AsymmetricCipherKeyPair keyPair = keyPairGenerator.GenerateKeyPair();

            // The file names come from the organization: acme gives acme-private-key.pem and
            // acme-public-key.pem. StreamWriter overwrites an existing file with the same name.
            string privateKeyLocation = organizationName + "-private-key" + ".pem";
            string publicKeyLocation = organizationName + "-public-key" + ".pem";
            // The private key is written first, so if that write throws, no public key file is
            // produced.
            WritePem(privateKeyLocation, keyPair.Private);
            _xtractorLogMessage.SuccessLog(SuccessMessage.CreatedPrivateKey, "Private Key Location: " + privateKeyLocation);
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.CreatedPrivateKey,
                "Private Key Location: " + privateKeyLocation);
            WritePem(publicKeyLocation, keyPair.Public);
            _xtractorLogMessage.SuccessLog(SuccessMessage.CreatedPublicKey, "Public Key Location: " + publicKeyLocation);
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.CreatedPublicKey,
                "Public Key Location: " + publicKeyLocation);
        }

        private static void WritePem(string path, AsymmetricKeyParameter key)
        {
            using (var streamWriter = new StreamWriter(path))
            {
                // The using block flushes and closes the file after PemWriter writes the key.
                new PemWriter(streamWriter).WriteObject(key);
            }
        }

        internal ECPrivateKeyParameters ParsePrivateKey(string privateKeyLocation)
        {
            _xtractorLogMessage.DebugLog(DebugMessage.ParsingPrivateKey, "Private Key Location: " + privateKeyLocation);
            _generateConsoleMessage.DebugOutputMessage(DebugMessage.ParsingPrivateKey,
                "Private Key Location: " + privateKeyLocation);
            object pemObject;
            try
            {
                using (var streamReader = new StreamReader(privateKeyLocation))
                {
                    // A traditional EC PRIVATE KEY block is read as a whole key pair, hence the
                    // unwrapping below.
                    pemObject = new PemReader(streamReader).ReadObject();
                }
            }
            catch (IOException ioException)
            {
                // Only IOException becomes InvalidPrivateKey. A missing file counts too, because
                // FileNotFoundException derives from IOException.
                throw new InvalidPrivateKey($"Private Key Location: {privateKeyLocation} ({ioException.Message})");
            }

            // Takes the private half of a pair, or the key itself. A null result, a public key or
            // a non-EC key all fail the check below.
            var privateKey = (pemObject as AsymmetricCipherKeyPair)?.Private ?? pemObject as AsymmetricKeyParameter;
            if (!(privateKey is ECPrivateKeyParameters ecPrivateKey))
            {
                throw new InvalidPrivateKey($"Private Key Location: {privateKeyLocation}");
            }

            _xtractorLogMessage.SuccessLog(SuccessMessage.ValidatedPrivateKey, "Private Key Location: " + privateKeyLocation);
            _generateConsoleMessage.SuccessOutputMessage(SuccessMessage.ValidatedPrivateKey,
                "Private Key Location: " + privateKeyLocation);
            return ecPrivateKey;
        }

        internal string ECDSASign(string content, ECPrivateKeyParameters ecPrivateKey)
        {
            // Hashes the UTF-8 bytes with SHA-256 and signs the digest. The signature is
            // DER-encoded and returned as Base64. ECDSA draws a random nonce, so signing the same
            // text twice gives different strings.
            ISigner signer = SignerUtilities.GetSigner("SHA-256withECDSA");
            signer.Init(true, ecPrivateKey);
            byte[] contentBytes = Encoding.UTF8.GetBytes(content);
            signer.BlockUpdate(contentBytes, 0, contentBytes.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        internal string GenerateEmployeeId(string organizationId, string corporateEmail)
        {
            // Takes SHA-256 of organizationId:corporateEmail in UTF-8, written as 64 lowercase hex
            // characters. The same pair always yields the same id; a different email casing yields
            // another.
            byte[] digest = DigestUtilities.CalculateDigest("SHA-256",
                Encoding.UTF8.GetBytes(organizationId + ":" + corporateEmail));
            return Hex.ToHexString(digest);
        }
    }
}
