/*
 * Tests the password value and the RSA helper. Setting a password encrypts it with the given
 * public key and afterwards exposes only a mask. Copying or resetting drops the ciphertext. The
 * helper returns null instead of throwing when encryption or decryption fails.
 */
using System.Security.Cryptography;
using System.Text;
using PRITANEX.Shared.Crypto;
using PRITANEX.Shared.Items;
using Xunit;

namespace Items.Tests
{
    public class PasswordTests
    {
        static RSACryptoServiceProvider NewKey()
        {
            // A fresh 1024-bit key pair is made on each call, so tests never share keys.
            return new RSACryptoServiceProvider(1024);
        }

        [Fact]
        public void PasswordIsEncryptedWithTheServersPublicKey()
        {
            RSACryptoServiceProvider key = NewKey();
            // Only the public parameters are passed, so the password can encrypt but cannot
            // decrypt.
            TSPassword p = new TSPassword(key.ExportParameters(false));
            Assert.False(p.IsChanged);
            p.CurrentVal = "hemligt";
            Assert.True(p.IsChanged);
            Assert.Equal("********", p.CurrentVal);
            byte[] plain = CryptoHelper.RSADecrypt(p.PasswordEncrypted.Array, key.ExportParameters(true));
            // The plaintext was encrypted as UTF-16 bytes, so it is decoded with UnicodeEncoding.
            Assert.Equal("hemligt", new UnicodeEncoding().GetString(plain));
        }

        [Fact]
        public void ResetAndCopyDropTheEncryptedPassword()
        {
            TSPassword p = new TSPassword(NewKey().ExportParameters(false));
            p.CurrentVal = "a";
            Assert.NotNull(p.PasswordEncrypted);
            // A copy starts unchanged and without ciphertext, so a password is never carried into
            // a copy.
            TSPassword copy = new TSPassword(p);
            Assert.Null(copy.PasswordEncrypted);
            Assert.False(copy.IsChanged);
            p.Reset();
            Assert.Null(p.PasswordEncrypted);
            Assert.False(p.IsChanged);
        }

        [Fact]
        public void CryptoFailuresGiveNull()
        {
            RSACryptoServiceProvider key = NewKey();
            byte[] cipher = CryptoHelper.RSAEncrypt(new byte[] { 1, 2, 3 }, key.ExportParameters(false));
            // Decrypting with only public parameters fails and yields null.
            Assert.Null(CryptoHelper.RSADecrypt(cipher, key.ExportParameters(false)));
            // 200 bytes is longer than a 1024-bit (128-byte) modulus can hold in one block, so
            // encryption yields null.
            Assert.Null(CryptoHelper.RSAEncrypt(new byte[200], key.ExportParameters(false)));
        }
    }
}
