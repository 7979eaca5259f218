/*
 * Checks that a generated key pair signs data that BouncyCastle verifies on its own, and that only
 * a private key PEM is accepted as a private key.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Xtractor.Cryptography;
using Xtractor.Logging;
using Xtractor.Utils;
using Xunit;

namespace Xtractor.Tests
{
    public class CryptographyTests : TestFolder
    {
        private readonly XtractorCryptography _xtractorCryptography =
            new XtractorCryptography(new XtractorLogMessage(), new GenerateConsoleMessage());

        [Fact]
        public void GeneratedKeyPairSignsDataThatVerifiesWithThePublicKey()
        {
            // Writes acme-private-key.pem and acme-public-key.pem into the current folder, and
            // both are read back below.
            _xtractorCryptography.GenerateOrganizationKeyPair("acme");
            var privateKey = _xtractorCryptography.ParsePrivateKey("acme-private-key.pem");

            // The content has the field|field form that Datasets.Format builds for signing.
            string signature = _xtractorCryptography.ECDSASign("jane doe|jane@acme.example", privateKey);

            AsymmetricKeyParameter publicKey;
            using (var reader = new StreamReader("acme-public-key.pem"))
            {
                publicKey = (AsymmetricKeyParameter) new PemReader(reader).ReadObject();
            }
            Assert.StartsWith("-----BEGIN PUBLIC KEY-----", File.ReadAllText("acme-public-key.pem"));
            // Verifies with SHA-256 ECDSA over the same UTF-8 bytes, after decoding the signature
            // from Base64.
            ISigner verifier = SignerUtilities.GetSigner("SHA-256withECDSA");
            verifier.Init(false, publicKey);
            byte[] content = Encoding.UTF8.GetBytes("jane doe|jane@acme.example");
            verifier.BlockUpdate(content, 0, content.Length);
            Assert.True(verifier.VerifySignature(Convert.FromBase64String(signature)));
        }

        [Fact]
        public void FileThatIsNotAPrivateKeyIsInvalidPrivateKey()
        {
            _xtractorCryptography.GenerateOrganizationKeyPair("acme");
            File.WriteAllText("notes.txt", "not a key");

            Assert.Throws<InvalidPrivateKey>(() => _xtractorCryptography.ParsePrivateKey("notes.txt"));
            // A well-formed PEM that holds a public key is refused, just as plain text is.
            Assert.Throws<InvalidPrivateKey>(() => _xtractorCryptography.ParsePrivateKey("acme-public-key.pem"));
        }
    }
}
