// Stand-in for nopCommerce: Nop.Services.Security.EncryptionService.

using System.Security.Cryptography;
using System.Text;

namespace Nop.Services.Security;

/// <summary>
/// Encryption service: salted hashes and AES encryption
/// </summary>
public partial class EncryptionService : IEncryptionService
{
    #region Fields

    //nopCommerce keeps the encryption key in its security settings; the stand-in makes one when it starts
    protected static readonly byte[] _encryptionKey = RandomNumberGenerator.GetBytes(32);

    #endregion

    #region Utilities

    /// <summary>
    /// Create a data hash
    /// </summary>
    /// <param name="data">The data for calculating the hash</param>
    /// <param name="hashAlgorithm">Hash algorithm</param>
    /// <returns>Data hash</returns>
    protected virtual string CreateHash(byte[] data, string hashAlgorithm)
    {
        if (string.IsNullOrEmpty(hashAlgorithm))
            throw new ArgumentNullException(nameof(hashAlgorithm));

        var hash = hashAlgorithm.ToUpperInvariant() switch
        {
            "SHA1" => SHA1.HashData(data),
            "SHA256" => SHA256.HashData(data),
            "SHA384" => SHA384.HashData(data),
            "SHA512" => SHA512.HashData(data),
            "MD5" => MD5.HashData(data),
            _ => throw new ArgumentException("Unrecognized hash name")
        };

        return Convert.ToHexString(hash);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Create salt key
    /// </summary>
    /// <param name="size">Key size</param>
    /// <returns>Salt key</returns>
    public virtual string CreateSaltKey(int size)
    {
        //generate a cryptographic random number
        return Convert.ToBase64String(RandomNumberGenerator.GetBytes(size));
    }

    /// <summary>
    /// Create a password hash
    /// </summary>
    /// <param name="password">Password</param>
    /// <param name="saltkey">Salk key</param>
    /// <param name="passwordFormat">Password format (hash algorithm)</param>
    /// <returns>Password hash</returns>
    public virtual string CreatePasswordHash(string password, string saltkey, string passwordFormat)
    {
        return CreateHash(Encoding.UTF8.GetBytes(string.Concat(password, saltkey)), passwordFormat);
    }

    /// <summary>
    /// Encrypt text (AES; the initialization vector leads the encrypted bytes)
    /// </summary>
    /// <param name="plainText">Text to encrypt</param>
    /// <returns>Encrypted text</returns>
    public virtual string EncryptText(string plainText)
    {
        if (string.IsNullOrEmpty(plainText))
            return plainText;

        using var aes = Aes.Create();
        aes.Key = _encryptionKey;
        var encrypted = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText), aes.IV);

        return Convert.ToBase64String(aes.IV.Concat(encrypted).ToArray());
    }

    #endregion
}
