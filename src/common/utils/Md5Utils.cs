using System.Security.Cryptography;
using System.Text;

namespace ValriRa.common.utils
{
    public class Md5Utils
    {
        /// <summary>
        /// MD5 of the UTF-8 bytes as 32 lower-case hex characters.
        /// </summary>
        public static string Md5Encrypt(string text)
        {
            using (var md5 = MD5.Create())
            {
                // A null text is hashed as the empty string instead of throwing.
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                // 16 hash bytes at two hex characters each make 32.
                var sb = new StringBuilder(32);
                foreach (var b in hash)
                {
                    // "x2" keeps the leading zero, so byte 10 gives "0a".
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
