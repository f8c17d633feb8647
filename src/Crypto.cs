using System;
using System.Security.Cryptography;
using System.Text;

/// Signature checks of signed data files, and the AES used to keep remembered logins.
public static class Crypto
{
    /// True when `signature` (base64) is the RSA signature (SHA-256, PKCS#1) of `data`
    /// made with the private half of `publicKey` (base64 X.509 SubjectPublicKeyInfo).
    public static bool PublicKeyVerify(string publicKey, string data, string signature)
    {
        using (RSA rsa = RSA.Create())
        {
            rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(publicKey), out _);
            return rsa.VerifyData(Encoding.UTF8.GetBytes(data), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }
    }

    public static byte[] AESEncrypt(byte[] plain, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return aes.EncryptCbc(plain, iv);
        }
    }

    public static string AESDecrypt(byte[] cipher, byte[] key, byte[] iv)
    {
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            return Encoding.UTF8.GetString(aes.DecryptCbc(cipher, iv));
        }
    }
}
