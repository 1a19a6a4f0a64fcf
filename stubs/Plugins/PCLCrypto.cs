// Stand-in for the PCLCrypto package: PBKDF2 key derivation and AES-CBC with PKCS7 padding,
// handed to System.Security.Cryptography.
using System.Security.Cryptography;

namespace PCLCrypto
{
    public enum SymmetricAlgorithm
    {
        AesCbcPkcs7
    }

    public interface ICryptographicKey
    {
    }

    public interface ISymmetricKeyAlgorithmProvider
    {
        ICryptographicKey CreateSymmetricKey(byte[] keyMaterial);
    }

    public interface ICryptographicEngine
    {
        byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
        byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null);
    }

    public interface ISymmetricKeyAlgorithmProviderFactory
    {
        ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm);
    }

    public interface IDeriveBytes
    {
        byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes);
    }

    public static class NetFxCrypto
    {
        class Pbkdf2 : IDeriveBytes
        {
            /// <summary>
            /// PBKDF2 with HMAC-SHA1, as Rfc2898DeriveBytes has it.
            /// </summary>
            public byte[] GetBytes(string password, byte[] salt, int iterations, int countBytes)
            {
                using (var derive = new Rfc2898DeriveBytes(password, salt, iterations))
                    return derive.GetBytes(countBytes);
            }
        }

        public static IDeriveBytes DeriveBytes { get; } = new Pbkdf2();
    }

    public static class WinRTCrypto
    {
        class AesKey : ICryptographicKey
        {
            public AesKey(byte[] keyMaterial)
            {
                KeyMaterial = keyMaterial;
            }

            public byte[] KeyMaterial { get; }
        }

        class AesCbcPkcs7Provider : ISymmetricKeyAlgorithmProviderFactory, ISymmetricKeyAlgorithmProvider
        {
            /// <summary>
            /// The algorithm argument is ignored, so every request gets this AES-CBC-PKCS7
            /// provider.
            /// </summary>
            public ISymmetricKeyAlgorithmProvider OpenAlgorithm(SymmetricAlgorithm algorithm) => this;

            public ICryptographicKey CreateSymmetricKey(byte[] keyMaterial) => new AesKey(keyMaterial);
        }

        class Engine : ICryptographicEngine
        {
            public byte[] Encrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var encryptor = aes.CreateEncryptor())
                    return encryptor.TransformFinalBlock(data, 0, data.Length);
            }

            public byte[] Decrypt(ICryptographicKey key, byte[] data, byte[] iv = null)
            {
                using (var aes = Create(key, iv))
                using (var decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
            }

            /// <summary>
            /// With no IV given, a zero IV is used, as PCLCrypto does.
            /// </summary>
            static Aes Create(ICryptographicKey key, byte[] iv)
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = ((AesKey)key).KeyMaterial;
                aes.IV = iv ?? new byte[aes.BlockSize / 8];
                return aes;
            }
        }

        public static ISymmetricKeyAlgorithmProviderFactory SymmetricKeyAlgorithmProvider { get; } = new AesCbcPkcs7Provider();
        public static ICryptographicEngine CryptographicEngine { get; } = new Engine();
    }
}
