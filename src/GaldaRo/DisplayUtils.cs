using System;
using System.Windows.Forms;

namespace GaldaRo
{
    public class DisplayUtils
    {
        private const string moduleName = "DisplayUtils";

        private MsgBox msgBox = new MsgBox();

        /// <summary>
        /// KeyPress filter: lets hex digits and control keys (e.g. Backspace) through.
        /// </summary>
        public void CheckHexKeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            bool isHex = char.IsDigit(c) || ((c >= 'a') && (c <= 'f')) || ((c >= 'A') && (c <= 'F'));
            e.Handled = !(isHex || char.IsControl(c));
        }

        /// <summary>
        /// KeyPress filter: lets decimal digits and control keys through.
        /// </summary>
        public void CheckNumericKeyPress(object sender, KeyPressEventArgs e)
        {
            char c = e.KeyChar;
            e.Handled = !(((c >= '0') && (c <= '9')) || char.IsControl(c));
        }

        /// <summary>
        /// "No_Action_Needed" gives "No Action Needed" when underscores are replaced.
        /// </summary>
        public string ConvertEnumToText(string enumName, bool replaceUnderscores)
        {
            return replaceUnderscores ? enumName.Replace('_', ' ') : enumName;
        }

        /// <summary>
        /// Adds the exception text to msg and shows it as an error; msg keeps the full text.
        /// </summary>
        public void DisplayException(Form owner, ref string msg, Exception ex, string callingModuleName)
        {
            msg = msg + Environment.NewLine + ex.Message + Environment.NewLine;
            msgBox.UserMsgBox(owner, MsgBox.MsgTypes.Error, msg, callingModuleName);
        }

        /// <summary>
        /// Start position that centres an item of size itemSize in a space of size areaSize.
        /// </summary>
        public int FindCenter(int areaSize, int itemSize)
        {
            return (areaSize - itemSize) / 2;
        }
    }
}
