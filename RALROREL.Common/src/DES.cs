/*
 * Reversible character shifts chosen by DESType, carried as hex text, plus hashing helpers and a
 * simple escaping pair. Encrypt runs the chosen transform through EN, then writes each character
 * as four hex digits. Decrypt cuts its input into four-digit groups, turns each group back into a
 * character and hands the result to DE. For DESMR1 and DESMR3, DE subtracts the same six repeating
 * offsets that were added. For DESMR2, DE applies TransForm2 again. The md5 and sha1 types hash
 * the hex form of the DESMR2 output instead, and DE has no case for them.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
namespace RALROREL.Common
{
    public class DES
    {
        /// <summary>
        /// A type without a case, including the md5 and sha1 types, returns a fixed error text
        /// instead of throwing.
        /// </summary>
        private static string DE(string str, int type)
        {

            string dstr = null;

            switch (type)
            {
                case (int)DESType.DESMR1:
                    dstr = DeTransForm1(str);
                    break;
                case (int)DESType.DESMR2:
                    dstr = TransForm2(str);

                    break;
                case (int)DESType.DESMR3:
                    dstr = DeTransForm3(str);

                    break;
                default:
                    return "无法解密";

            }
            return dstr;

        }
        public static string Decrypt(string str, int destype)
        {

            StringBuilder bu = new StringBuilder();
            int decodeCount;
            int splitLength;
            // Each character takes four hex digits, so leftover characters beyond a multiple of
            // four are ignored; a 20-digit input gives 5 characters.
            splitLength = str.Length / 4;
            string[] strChar = new String[splitLength];

            for (decodeCount = 0; decodeCount < splitLength; decodeCount++)
            {

                for (int j = 0; j < 4; j++)
                {

                    // Builds the four-digit group one character at a time, the same as taking
                    // Substring(decodeCount * 4, 4).
                    bu.Append(str.Substring(decodeCount * 4 + j, 1));
                }
                strChar[decodeCount] = bu.ToString();
                bu.Remove(0, bu.Length);

            }


            for (decodeCount = 0; decodeCount < splitLength; decodeCount++)
            {

                // Each group is read as hexadecimal, so "004b" gives 75, which is 'K'; a group
                // that is not valid hex makes int.Parse throw.
                bu.Append((char)int.Parse(strChar[decodeCount], System.Globalization.NumberStyles.AllowHexSpecifier));
            }


            return DE(bu.ToString(), destype);

        }
        public static string Decrypt(string str, DESType destype)
        {
            return Decrypt(str, (int)destype);
        }
        /// <summary>
        /// Subtracts the offsets 1, 5, 7, 2, 4, 9 by position modulo 6, undoing TransForm1. The
        /// char cast wraps values below zero.
        /// </summary>
        private static string DeTransForm1(string str)
        {
            int num = 0;
            StringBuilder bu = new StringBuilder();
            foreach (char c in str)
            {
                switch (num % 6)
                {
                    case 0:
                        bu.Append((char)(c - 1));
                        break;
                    case 1:
                        bu.Append((char)(c - 5));
                        break;
                    case 2:
                        bu.Append((char)(c - 7));
                        break;
                    case 3:
                        bu.Append((char)(c - 2));
                        break;
                    case 4:
                        bu.Append((char)(c - 4));
                        break;
                    case 5:
                        bu.Append((char)(c - 9));
                        break;

                }
                num = num + 1;
            }
            return bu.ToString();
        }

        private static string DeTransForm3(string str)
        {
            int num = 0;
            StringBuilder bu = new StringBuilder();
            foreach (char c in str)
            {
                switch (num % 6)
                {
                    case 0:
                        bu.Append((char)(c - 3));
                        break;
                    case 1:
                        bu.Append((char)(c - 6));
                        break;
                    case 2:
                        bu.Append((char)(c - 8));
                        break;
                    case 3:
                        bu.Append((char)(c - 7));
                        break;
                    case 4:
                        bu.Append((char)(c - 5));
                        break;
                    case 5:
                        bu.Append((char)(c - 2));
                        break;

                }
                num = num + 1;
            }
            return bu.ToString();
        }
        /// <summary>
        /// An unknown type returns null, and Encrypt then fails in its foreach over the result.
        /// </summary>
        private static string EN(string str, int type)
        {

            switch (type)
            {
                case (int)DESType.DESMR1:
                    return TransForm1(str);
                case (int)DESType.DESMR2:
                    return TransForm2(str);
                case (int)DESType.DESMR3:
                    return TransForm3(str);
                case (int)DESType.DESMD5:
                    return Encrypt(str, "md5");
                case (int)DESType.DESSHA1:
                    return Encrypt(str, "sha1");
                default:
                    return null;

            }


        }



        public static string Encrypt(string estr, int destype)
        {
            string dstr = EN(estr, destype);
            StringBuilder bu = new StringBuilder();
            foreach (char c in dstr)
            {
                // Convert.ToString gives lowercase hex, and padding to four digits keeps every
                // character the fixed width that Decrypt splits on. Any char fits, since a char is
                // at most ffff.
                bu.Append(Convert.ToString((int)c, 16).PadLeft(4, '0'));
            }
            return bu.ToString();
        }

        public static string Encrypt(string estr, DESType destype)
        {
            return Encrypt(estr, (int)destype);
        }


        /// <summary>
        /// Hashes the lowercase hex of the DESMR2 output, not the input itself. A type string other
        /// than "sha1" or "md5" returns "".
        /// </summary>
        private static string Encrypt(string str, string type)
        {

            string dstr = EN(str, (int)DESType.DESMR2);
            StringBuilder bu = new StringBuilder();
            foreach (char c in dstr)
            {
                bu.Append(Convert.ToString((int)c, 16).PadLeft(4, '0'));
            }
            string nodestr = "";
            switch (type)
            {
                case "sha1":
                    nodestr = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(bu.ToString(), "sha1");
                    break;
                case "md5":
                    nodestr = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(bu.ToString(), "md5");
                    break;

            }

            return nodestr;

        }



        public string md5(string oldstr)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(oldstr, "md5");
        }
        /// <summary>
        /// Hashes the whole file as a stream. BitConverter gives "AB-CD-..." and removing the
        /// dashes leaves 32 uppercase hex digits.
        /// </summary>
        public string GetMD5WithFilePath(string filePath)
        {
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                MD5CryptoServiceProvider md5Provider = new MD5CryptoServiceProvider();
                byte[] buffer = md5Provider.ComputeHash(fs);
                string result = BitConverter.ToString(buffer);
                result = result.Replace("-", "");
                return result;//32位大写，如果用ToString()方法则是小写  
            }
        }

        /// <summary>
        /// Reverses by UTF-16 code unit, so the halves of a surrogate pair swap places.
        /// </summary>
        public static string Reverse(string str)
        {


            StringBuilder Sreverse = new StringBuilder();
            for (int i = str.Length - 1; i >= 0; i--)
                Sreverse.Append(str[i]);
            return Sreverse.ToString();
        }

        public string sha1(string oldstr)
        {
            return System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(oldstr, "sha1");
        }

        /// <summary>
        /// Undoes StringSelected; both methods also trim the string first.
        /// </summary>
        public static string StringBackSelected(string key)
        {
            return key.Trim().Replace("&#37;", "%").Replace("&#39;", "'").Replace("&#45;", "-");
        }
        public static string StringSelected(string key)
        {
            // The entities add only '&', '#', digits and ';', so no replacement here escapes the
            // output of an earlier one. For example, "50%-off" becomes "50&#37;&#45;off".
            return key.Trim().Replace("%", "&#37;").Replace("'", "&#39;").Replace("-", "&#45;");
        }

        /// <summary>
        /// Adds 1, 5, 7, 2, 4, 9 by position modulo 6: "ab" becomes 'b' (0x62) and 'g' (0x67). The
        /// char cast wraps results above ffff.
        /// </summary>
        private static string TransForm1(string str)
        {
            int num = 0;
            StringBuilder bu = new StringBuilder();
            foreach (char c in str)
            {
                switch (num % 6)
                {
                    case 0:
                        bu.Append((char)(c + 1));
                        break;
                    case 1:
                        bu.Append((char)(c + 5));
                        break;
                    case 2:
                        bu.Append((char)(c + 7));
                        break;
                    case 3:
                        bu.Append((char)(c + 2));
                        break;
                    case 4:
                        bu.Append((char)(c + 4));
                        break;
                    case 5:
                        bu.Append((char)(c + 9));
                        break;

                }
                num = num + 1;
            }
            return bu.ToString();
        }
        /// <summary>
        /// Reverses the string, then for a code above 255 swaps its two bytes, so 0x4E2D becomes
        /// 0x2D4E. Otherwise it moves the value four bits left and adds its high nibble, so 'A'
        /// (0x41) becomes 0x4 + 0x410 = 0x414.
        /// </summary>
        private static string TransForm2(string str)
        {
            uint asx = 0;
            StringBuilder bu = new StringBuilder();
            str = Reverse(str);
            foreach (char c in str)
            {
                asx = (uint)c;
                if (asx > 255)
                    asx = (asx >> 8) + ((asx & 255) << 8);
                else
                    asx = (asx >> 4) + ((asx & 255) << 4);
                bu.Append((char)asx);
            }
            return bu.ToString();
        }

        /// <summary>
        /// Adds 3, 6, 8, 7, 5, 2 by position modulo 6; DeTransForm3 subtracts the same offsets.
        /// </summary>
        private static string TransForm3(string str)
        {
            int num = 0;
            StringBuilder bu = new StringBuilder();
            foreach (char c in str)
            {
                switch (num % 6)
                {
                    case 0:
                        bu.Append((char)(c + 3));
                        break;
                    case 1:
                        bu.Append((char)(c + 6));
                        break;
                    case 2:
                        bu.Append((char)(c + 8));
                        break;
                    case 3:
                        bu.Append((char)(c + 7));
                        break;
                    case 4:
                        bu.Append((char)(c + 5));
                        break;
                    case 5:
                        bu.Append((char)(c + 2));
                        break;

                }
                num = num + 1;
            }
            return bu.ToString();
        }

    }
}
