/*
 * Builds a three-column table one row at a time. Add creates a name label, a hex text box and a
 * description label, and places them in a new last row. The caller's set callback is the only way
 * an edit reaches the caller's data, and describe is called again after each accepted edit so the
 * third column follows the new value.
 */
using System;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms.Oad
{
    /// <summary>
    /// Rows of name, hex value and meaning for the header dialogs. As in the segment dialogs, the
    /// values are read-only unless unit testing; a changed value goes into its field when the box
    /// is left.
    /// </summary>
    internal class HexFieldTable : TableLayoutPanel
    {
        private const string moduleName = "HexFieldTable";

        private MsgBox msgBox = new MsgBox();
        private DisplayUtils displayUtils = new DisplayUtils();

        public HexFieldTable()
        {
            ColumnCount = 3;
            AutoSize = true;
            Dock = DockStyle.Top;
        }

        /// <summary>
        /// The value is shown as exactly digits upper-case hex digits; for example, 0x1F with
        /// digits 4 shows "001F". MaxLength stops typing past that width, and the box width grows
        /// with it (16 digits give 140 px). A null describe leaves the info column blank.
        /// </summary>
        public void Add(string name, ulong value, int digits, Action<ulong> set, Func<string> describe)
        {
            Label lblName = new Label { Text = name + ":  0x", AutoSize = true, Anchor = AnchorStyles.Right };
            TextBox tbValue = new TextBox
            {
                Name = "tb" + name.Replace(" ", ""),
                Text = value.ToString("X" + digits),
                MaxLength = digits,
                Width = (digits * 8) + 12,
                Anchor = AnchorStyles.Left,
                CharacterCasing = CharacterCasing.Upper,
                ReadOnly = !SharedAppObjs.unitTest
            };
            Label lblInfo = new Label { Text = (describe == null) ? string.Empty : describe(), AutoSize = true, Anchor = AnchorStyles.Left };

            tbValue.KeyPress += (sender, e) => displayUtils.CheckHexKeyPress(sender, e);
            tbValue.Validating += (sender, e) =>
            {
                if (!tbValue.ReadOnly)
                {
                    ulong newValue;
                    // AllowHexSpecifier accepts bare hex digits with no "0x". An empty box fails
                    // to parse, and since MaxLength is at most 16 digits the value cannot overflow
                    // a ulong. On failure, e.Cancel keeps the focus in the box until a valid value
                    // is entered.
                    if (!ulong.TryParse(tbValue.Text, System.Globalization.NumberStyles.AllowHexSpecifier, null, out newValue))
                    {
                        e.Cancel = true;
                        string msg = "Error Processing " + name + " Entry" + Environment.NewLine + "Input Area Cannot Be Empty" + Environment.NewLine;
                        msgBox.UserMsgBox(FindForm(), MsgBox.MsgTypes.Error, msg, moduleName);
                        return;
                    }
                    set(newValue);
                    tbValue.Text = newValue.ToString("X" + digits);
                    lblInfo.Text = (describe == null) ? string.Empty : describe();
                }
            };

            // RowCount grows by one per Add, and the three controls go into that new last row, in
            // columns 0, 1 and 2.
            RowCount++;
            Controls.Add(lblName, 0, RowCount - 1);
            Controls.Add(tbValue, 1, RowCount - 1);
            Controls.Add(lblInfo, 2, RowCount - 1);
        }
    }
}
