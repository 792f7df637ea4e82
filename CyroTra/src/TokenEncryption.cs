/*
 * Encrypts and decrypts token strings as UTF-8 text, using AES and Base64. The key is a 16-byte
 * value derived from a string, and the IV is shared through AESEncryptionHelper. TokenEncryption
 * holds an optional default key set by its constructor, and a key string passed to a single call
 * overrides it for that call only. Both methods return an empty string for empty input or on any
 * exception, so callers cannot tell a failure from an empty token.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace CyroTra
{
    public static class AESEncryptionHelper
    {
        /// <summary>
        /// Aes accepts only a 16-byte IV here, so any change to this text must keep its UTF-8
        /// length at exactly 16.
        /// </summary>
        public static readonly byte[] IV = Encoding.UTF8.GetBytes("Banana2kd<OfAI$%");
    }

    public class TokenEncryption
    {
        /// <summary>
        /// Stays null when the constructor gets no key. Each call must then pass mKeyString, or
        /// setting aes.Key throws and the method returns empty.
        /// </summary>
        private byte[] _Key = null;

        public TokenEncryption(string myKey=null)
        {
            if(!string.IsNullOrEmpty(myKey))
            {
                _Key = PaddingKey(myKey);
            }
        }

        //补全密钥，直接使用原密钥
        private byte[] PaddingKey(string inputKeyString)
        {
            // Forces the UTF-8 bytes to exactly 16, an AES-128 key: shorter input is zero-padded
            // and longer input is cut. For example, "abc" becomes 61 62 63 followed by 13 zero
            // bytes, and a 20-byte string keeps only its first 16 bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(inputKeyString);
            if (bytes.Length < 16)
            {
                byte[] paddedBytes = new byte[16];
                Array.Copy(bytes, paddedBytes, bytes.Length);
                bytes = paddedBytes;
            }
            else if (bytes.Length > 16)
            {
                byte[] truncatedBytes = new byte[16];
                Array.Copy(bytes, truncatedBytes, 16);
                bytes = truncatedBytes;
            }
            return bytes;
        }

        public string EncryptToken(string token, string mKeyString=null)
        {
            if (string.IsNullOrEmpty(token))
            {
                return string.Empty;
            }

            var KeyBytes = _Key;
            if (!string.IsNullOrEmpty(mKeyString))
            {
                KeyBytes = PaddingKey(mKeyString);
            }

            try
            {
                using Aes aes = Aes.Create();
                aes.Key = KeyBytes;
                // IV is the class's private static field, which refers to AESEncryptionHelper.IV.
                // Using that same IV in DecryptToken is what lets it reverse this output.
                aes.IV = IV;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using var ms = new MemoryStream();
                using var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
                byte[] tokenBytes = Encoding.UTF8.GetBytes(token);
                cs.Write(tokenBytes, 0, tokenBytes.Length);
                cs.FlushFinalBlock();

                return Convert.ToBase64String(ms.ToArray());
                
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        public string DecryptToken(string encryptedToken, string mKeyString = null)
        {
            if (string.IsNullOrEmpty(encryptedToken))
            {
                return string.Empty;
            }

            var KeyBytes = _Key;
            if (!string.IsNullOrEmpty(mKeyString))
            {
                KeyBytes = PaddingKey(mKeyString);
            }

            try
            {
                using Aes aes = Aes.Create();
                aes.Key = KeyBytes;
                aes.IV = IV;

                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                byte[] encryptedTokenBytes = Convert.FromBase64String(encryptedToken);
                using var ms = new MemoryStream(encryptedTokenBytes);
                using var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
                // Plaintext is never longer than its ciphertext, so this buffer is large enough.
                // The loop reads until the stream ends, and decryptedByteCount marks how many
                // bytes are real data.
                byte[] tokenBytes = new byte[encryptedTokenBytes.Length];
                int decryptedByteCount = 0;
                int readCount;
                while ((readCount = cs.Read(tokenBytes, decryptedByteCount, tokenBytes.Length - decryptedByteCount)) > 0)
                {
                    decryptedByteCount += readCount;
                }
                string decryptedToken = Encoding.UTF8.GetString(tokenBytes, 0, decryptedByteCount);

                return decryptedToken;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return string.Empty;
            }

        }

        //必须固定
        private static readonly byte[] IV = AESEncryptionHelper.IV;
    }
}
