/*
 * Translates the program's own message type, button and result enums into a WinForms MessageBox
 * call and back. The two short overloads fix an OK-only box with OK as the default and hand
 * everything to the full overload. That overload first moves itself onto the owner's thread when
 * needed, then picks the icon, buttons and default button, builds the caption and folds the
 * DialogResult into MsgResult.
 */
using System;
using System.Windows.Forms;

namespace GaldaRo
{
    /// <summary>
    /// Shows a modal message box; a null owner shows it without one. An owner on another thread
    /// shows it on the owner's thread.
    /// </summary>
    public class MsgBox
    {
        private const string moduleName = "MsgBox";

        /// <summary>
        /// The member name is printed by msgType.ToString() into the caption, so renaming a member
        /// changes the text the user sees.
        /// </summary>
        public enum MsgTypes { Info, Warning, Error }

        public enum MsgButtons { Ok, OkCancel }

        public enum MsgResult { OK, Cancel }

        public MsgResult UserMsgBox(MsgTypes msgType, string msg, string callingModuleName)
        {
            return UserMsgBox(null, msgType, MsgButtons.Ok, MsgResult.OK, msg, callingModuleName);
        }

        public MsgResult UserMsgBox(Form owner, MsgTypes msgType, string msg, string callingModuleName)
        {
            return UserMsgBox(owner, msgType, MsgButtons.Ok, MsgResult.OK, msg, callingModuleName);
        }

        public MsgResult UserMsgBox(Form owner, MsgTypes msgType, MsgButtons msgButtons, MsgResult defaultResult,
            string msg, string callingModuleName)
        {
            // Invoke blocks the calling thread until the box is closed on the owner's thread and
            // hands back the result. The re-entered call then finds InvokeRequired false and shows
            // the box.
            if ((owner != null) && owner.InvokeRequired)
            {
                return (MsgResult)owner.Invoke(new Func<MsgResult>(() =>
                    UserMsgBox(owner, msgType, msgButtons, defaultResult, msg, callingModuleName)));
            }

            // Info and any value outside the three members fall through to the information icon.
            MessageBoxIcon icon = MessageBoxIcon.Information;
            if (msgType == MsgTypes.Warning)
            {
                icon = MessageBoxIcon.Warning;
            }
            else if (msgType == MsgTypes.Error)
            {
                icon = MessageBoxIcon.Error;
            }

            MessageBoxButtons buttons = MessageBoxButtons.OK;
            MessageBoxDefaultButton defButton = MessageBoxDefaultButton.Button1;
            if (msgButtons == MsgButtons.OkCancel)
            {
                buttons = MessageBoxButtons.OKCancel;
                // defaultResult only matters with OkCancel; an OK-only box always defaults to its
                // single button. Cancel is the second button of OKCancel, hence Button2.
                if (defaultResult == MsgResult.Cancel)
                {
                    defButton = MessageBoxDefaultButton.Button2;
                }
            }

            // For example, Warning from "XmlDataReaderUtils" gives the caption "Warning -
            // XmlDataReaderUtils".
            string caption = msgType.ToString() + " - " + callingModuleName;
            DialogResult result;
            if (owner != null)
            {
                result = MessageBox.Show(owner, msg, caption, buttons, icon, defButton);
            }
            else
            {
                result = MessageBox.Show(msg, caption, buttons, icon, defButton);
            }

            // Only Cancel is kept; every other DialogResult is reported as OK.
            return (result == DialogResult.Cancel) ? MsgResult.Cancel : MsgResult.OK;
        }
    }
}
