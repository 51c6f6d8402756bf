/*
 * Encrypts UTF-8 text to Base64 and decrypts it back with AES. Both directions take their cipher
 * from Create, so text encrypted here decrypts only with the same fixed key and ECB mode.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// AES加密解密，密钥与NewC的3DES相同（MD5后作为密钥）
    /// </summary>
    public static class Aes
    {
        /// <summary>
        /// AES加密字符串，返回Base64
        /// </summary>
        public static string Encrypt_AES(string original)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(original);
            using (var aes = Create())
            {
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// AES解密Base64字符串
        /// </summary>
        public static string Decrypt_AES(string encrypted)
        {
            // Input that is not Base64 throws here, before any decryption starts.
            byte[] bytes = Convert.FromBase64String(encrypted);
            using (var aes = Create())
            {
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        private static RijndaelManaged Create()
        {
            // The MD5 of the fixed string gives 16 bytes, so this is AES-128; padding and block
            // size keep Rijndael's defaults.
            return new RijndaelManaged { Key = NewC.MakeMD5(Encoding.Default.GetBytes("ENCRYPTION_KEY_PLACEHOLDER")), Mode = CipherMode.ECB };
        }
    }
}
