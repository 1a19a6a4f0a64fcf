/*
 * Declares a pair of string-to-string operations that encrypt and decrypt data.
 */
namespace CreditCardReader2.Services
{
    public interface IEncryptionService
    {
        string Encrypt(string data);
        string Decrypt(string data);
    }
}
