/*
 * Builds a fixed-size dialog of three combo boxes, placed by AddRow at fixed pixel offsets. The
 * port box is pre-filled from SerialPort.GetPortNames but stays editable. OK closes the dialog
 * only when the port is not blank and the baud rate parses as a positive integer; otherwise a
 * message is shown and the dialog stays open. The three properties read the controls and are meant
 * for after an OK.
 */
using System.IO.Ports;
using System.Windows.Forms;

namespace BTool.Forms
{
    /// <summary>
    /// Asks for the port of a device: any port name or path may be typed.
    /// </summary>
    public class OpenDeviceForm : Form
    {
        private ComboBox cbPort = new ComboBox();
        private ComboBox cbBaudRate = new ComboBox();
        private ComboBox cbFlowControl = new ComboBox();

        public OpenDeviceForm()
        {
            Text = "Open Device";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 150);

            cbPort.Items.AddRange(SerialPort.GetPortNames());
            // With no ports found, the port box starts empty, and OK will not pass until a name is
            // typed.
            cbPort.Text = cbPort.Items.Count > 0 ? (string)cbPort.Items[0] : string.Empty;
            // The baud rate box is editable too, so any positive integer is accepted, not just the
            // listed rates.
            cbBaudRate.Items.AddRange(new object[] { "9600", "19200", "38400", "57600", "115200", "230400", "460800", "921600" });
            cbBaudRate.Text = "115200";
            cbFlowControl.DropDownStyle = ComboBoxStyle.DropDownList;
            // DropDownList forbids typing, so FlowControl is always one of these three Handshake
            // values, starting at None.
            cbFlowControl.Items.AddRange(new object[] { Handshake.None, Handshake.RequestToSend, Handshake.XOnXOff });
            cbFlowControl.SelectedItem = Handshake.None;

            AddRow("Port", cbPort, 10);
            AddRow("Baud Rate", cbBaudRate, 40);
            AddRow("Flow Control", cbFlowControl, 70);

            Button btnOk = new Button { Text = "OK", Left = 120, Top = 110 };
            Button btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Left = 205, Top = 110 };
            // btnOk has no DialogResult of its own, so the dialog closes only when this handler
            // sets it. Cancel closes through its own DialogResult.
            btnOk.Click += (s, e) =>
            {
                int baudRate;
                if (cbPort.Text.Trim().Length == 0 || !int.TryParse(cbBaudRate.Text, out baudRate) || baudRate <= 0)
                {
                    MessageBox.Show(this, "Enter A Port Name And A Baud Rate", Text);
                }
                else
                {
                    DialogResult = DialogResult.OK;
                }
            };
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void AddRow(string label, Control control, int top)
        {
            // Each label sits 3 px lower than its control so the text lines up, and the rows are
            // 30 px apart.
            Controls.Add(new Label { Text = label, Left = 10, Top = top + 3, Width = 90 });
            control.Left = 105;
            control.Top = top;
            control.Width = 180;
            Controls.Add(control);
        }

        public string PortName
        {
            // Trimmed here as well as in the check, so leading or trailing spaces never reach
            // SerialPort.
            get { return cbPort.Text.Trim(); }
        }

        public int BaudRate
        {
            // int.Parse throws on bad text; the text is checked only by the OK handler, so this is
            // read only after DialogResult.OK.
            get { return int.Parse(cbBaudRate.Text); }
        }

        public Handshake FlowControl
        {
            get { return (Handshake)cbFlowControl.SelectedItem; }
        }
    }
}
