/*
 * Encrypts and decrypts strings with AES in CBC mode with PKCS7 padding, and stores the result as
 * Base64 text. The key is derived from a fixed passphrase and the salt field by password-based
 * derivation. Because the inputs never change, every call produces the same 32-byte key, so data
 * encrypted by one instance can be decrypted by another. Both directions return an empty string
 * for empty input and also on any failure, so a caller cannot tell a failure apart from empty
 * data.
 */
using PCLCrypto;
using System;
using System.Text;

namespace CreditCardReader2.Services
{
    public class EncryptionService : IEncryptionService
    {
        const string SYMMETRICKEY = "SYMMETRIC_KEY_PLACEHOLDER";
        byte[] salt = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        public string Encrypt(string data)
        {
            return EncryptAes(data, salt);
        }
        public string Decrypt(string data)
        {
            return DecryptAes(data, salt);
        }

        /// <summary>
        /// Defaults to 32 bytes, which selects AES-256, and 1000 derivation iterations. Encrypt and
        /// Decrypt must use the same values, or decryption fails and returns an empty string.
        /// </summary>
        private byte[] CreateDerivedKey(string password, byte[] salt, int keyLengthInBytes = 32, int iterations = 1000)
        {
            //Now to Derive the Bytes we just need to pass in the values we already created and call GetBytes
            var derivedBytes = NetFxCrypto.DeriveBytes.GetBytes(password, salt, iterations, keyLengthInBytes);
            return derivedBytes;
        }

        private string EncryptAes(string data, byte[] salt)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            try
            {
                var key = CreateDerivedKey(SYMMETRICKEY, salt);
                var provider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
                var cryptKey = provider.CreateSymmetricKey(key);
                var buffEncrypt = WinRTCrypto.CryptographicEngine.Encrypt(cryptKey, Encoding.UTF8.GetBytes(data));
                var enceoded = Convert.ToBase64String(buffEncrypt);
                return enceoded;
            }
            catch { }

            return string.Empty;
        }

        private string DecryptAes(string data, byte[] salt)
        {
            if (string.IsNullOrEmpty(data))
                return string.Empty;

            try
            {
                var key = CreateDerivedKey(SYMMETRICKEY, salt);
                var provider = WinRTCrypto.SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithm.AesCbcPkcs7);
                var cryptKey = provider.CreateSymmetricKey(key);
                // Input that is not valid Base64, or that was made with a different key, throws
                // here or in Decrypt. The catch below then turns it into an empty string.
                var buffToDecrypt = Convert.FromBase64String(data);
                var buffDecrypted = WinRTCrypto.CryptographicEngine.Decrypt(cryptKey, buffToDecrypt);
                var decoded = Encoding.UTF8.GetString(buffDecrypted, 0, buffDecrypted.Length);
                return decoded;
            }
            catch { }

            return string.Empty;
        }
    }
}
