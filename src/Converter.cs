/*
 * Turns TCVN3 (TCVN 5712:1993, the "ABC" fonts) text, as PDF text extraction returns it in
 * Latin-1 characters, into Unicode.
 */
using System.Text;

namespace BrileRa
{
    public class Converter
    {
        /// <summary>
        /// Unicode letter for each character from 0xA1 to 0xFE; a character that is no TCVN3 letter
        /// stands for itself.
        /// </summary>
        private const string BangMaTCVN3 = "ĂÂÊÔƠƯĐăâêôơưđ¯°±²³´àảãáạºằẳẵắ¿ÀÁÂÃÄÅặầẩẫấậèÍẻẽéẹềểễếệìỉÙÚÛĩíịòàỏõóọồổỗốộờởỡớợùðủũúụừửữứựỳỷỹýỵ";

        public static string TCVN3ToUnicode(string strTCVN3)
        {
            StringBuilder sUnicode = new StringBuilder(strTCVN3.Length);
            foreach (char c in strTCVN3)
            {
                if (c >= '\u00A1' && c <= '\u00FE')
                    sUnicode.Append(BangMaTCVN3[c - '\u00A1']);
                else
                    sUnicode.Append(c);
            }
            return sUnicode.ToString();
        }
    }
}
