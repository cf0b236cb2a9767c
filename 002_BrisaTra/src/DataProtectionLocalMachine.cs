/*
 * Encrypts and decrypts strings with Windows DPAPI at local-machine scope, so any account on the
 * same machine can decrypt the result but another machine cannot. Encrypt turns UTF-16 bytes into
 * protected Base64 text, and Decrypt reverses that. Both return null or empty input unchanged.
 */
using System.Security.Cryptography;
using System.Text;

namespace BrisaTra
{

    public class DataProtectionLocalMachine
    {

        static byte[] s_aditionalEntropy = { 0x00, 0x00, 0x00, 0x00, 0x00 };

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return System.Convert.ToBase64String(Protect(System.Text.Encoding.Unicode.GetBytes(text)));
        }

        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            // FromBase64String throws on text that is not valid Base64. Only a failed unprotect
            // produces the null return below.
            byte[] data = Unprotect(System.Convert.FromBase64String(text));
            if (null == data)
            {
                return null;
            }
            return System.Text.Encoding.Unicode.GetString(data);
        }
         
        /// <summary>
        /// Protect and Unprotect turn a CryptographicException into a null return instead of
        /// letting it propagate.
        /// </summary>
        public static byte[] Protect(byte[] data)
        {
            try
            {
                return ProtectedData.Protect(data, s_aditionalEntropy, DataProtectionScope.LocalMachine);
            }catch (CryptographicException)
            {
                return null;
            }
        }

        public static byte[] Unprotect(byte[] data)
        {
            try
            {
                return ProtectedData.Unprotect(data, s_aditionalEntropy, DataProtectionScope.LocalMachine);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }
        
    }

}
