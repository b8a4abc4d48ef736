/*
 * The maker's shared utility: shows the program's messages to the user.
 */
using System.Windows.Forms;

namespace ETASIgn
{
    public class TVANClientXmlDBUtility
    {
        public static void MsgBox(string sMessage)
        {
            MessageBox.Show(sMessage, "Thông báo", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
