/*
 * Performs AES in CBC mode on raw bytes, with the caller supplying the key and IV. Encrypt returns
 * Base64 text, and Decrypt takes that Base64 text back to the original bytes. The two methods
 * reverse each other only when given the same key and IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace CyroTra
{
    public static class AesEncryption
    {
        public static string Encrypt(byte[] plainBytes, byte[] key, byte[] iv)
        {
            byte[] encryptedBytes;

            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                    {
                        cs.Write(plainBytes, 0, plainBytes.Length);
                        // FlushFinalBlock writes the padded last block (with the default PKCS7
                        // padding, 5 input bytes become 16 output bytes); ToArray must run after
                        // it or that block is missing from the result.
                        cs.FlushFinalBlock();
                        encryptedBytes = ms.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(encryptedBytes);
        }

        public static byte[] Decrypt(string encryptedBase64, byte[] key, byte[] iv)
        {
            // Input that is not valid Base64 throws FormatException here; nothing in this method
            // catches it, so it reaches the caller.
            byte[] encryptedBytes = Convert.FromBase64String(encryptedBase64);

            byte[] decryptedBytes;

            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (var ms = new MemoryStream(encryptedBytes))
                {
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                    {
                        using (var decryptedMs = new MemoryStream())
                        {
                            // Reading the CryptoStream to its end removes the padding; a wrong key
                            // or IV can surface here as a CryptographicException.
                            cs.CopyTo(decryptedMs);
                            decryptedBytes = decryptedMs.ToArray();
                        }
                    }
                }
            }

            return decryptedBytes;
        }
    }
}
