/*
 * Builds a small form with one labelled text box per connection setting, and keeps each setting's
 * name, range, unit and last accepted value in a Setting object. Typed text is checked when its
 * box raises Validating. The public Set methods send their number through the same text check, so
 * both paths share one range test and one warning. The getters return only accepted values, never
 * the raw box text. CheckConnectionSettings then tests the accepted values against each other
 * rather than one at a time.
 */
using System;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms
{
    /// <summary>
    /// Shows and checks the four connection parameters; intervals are in 1.25 ms units, the
    /// supervision timeout in 10 ms units. A value out of its range is refused with a message.
    /// </summary>
    public class ConnectionSettingsForm : Form
    {
        private const string moduleName = "ConnectionSettingsForm";

        /// <summary>
        /// These ranges are in device units. Intervals of 6 to 3200 are 7.5 ms to 4 s at 1.25 ms
        /// each, and timeouts of 10 to 3200 are 100 ms to 32 s at 10 ms each.
        /// </summary>
        public const uint ConnIntMin = 6;
        public const uint ConnIntMax = 3200;
        public const uint LatencyMax = 499;
        public const uint TimeoutMin = 10;
        public const uint TimeoutMax = 3200;

        private MsgBox msgBox = new MsgBox();
        private DisplayUtils displayUtils = new DisplayUtils();

        /// <summary>
        /// The default of 80 units shows as "= 100.00 ms". Latency has msPerUnit 0, so its label
        /// shows a range instead. The timeout default of 2000 shows as "= 20000.00 ms".
        /// </summary>
        private Setting minConnInt = new Setting("Min Connection Interval", ConnIntMin, ConnIntMax, 80, 1.25);
        private Setting maxConnInt = new Setting("Max Connection Interval", ConnIntMin, ConnIntMax, 80, 1.25);
        private Setting peripheralLatency = new Setting("Peripheral Latency", 0, LatencyMax, 0, 0);
        private Setting supervisionTimeout = new Setting("Supervision Timeout", TimeoutMin, TimeoutMax, 2000, 10);

        private class Setting
        {
            public string name;
            public uint min, max, value;
            public double msPerUnit;
            public TextBox tbValue = new TextBox { Width = 60 };
            public Label lblMs = new Label { Width = 110 };

            public Setting(string name, uint min, uint max, uint value, double msPerUnit)
            {
                this.name = name;
                this.min = min;
                this.max = max;
                this.value = value;
                this.msPerUnit = msPerUnit;
            }

            public void Show()
            {
                tbValue.Text = value.ToString();
                // A msPerUnit of 0 marks a plain count with no time unit, so the label shows the
                // range, for example "(0 - 499)" for latency.
                lblMs.Text = msPerUnit == 0 ? "(" + min + " - " + max + ")" : "= " + (value * msPerUnit).ToString("0.00") + " ms";
            }
        }

        public ConnectionSettingsForm()
        {
            ClientSize = new System.Drawing.Size(355, 100);
            int top = 3;
            // Rows are placed 24 pixels apart in this order. Each lambda captures its own loop
            // variable, as foreach gives a fresh variable on each pass since C# 5, so every box
            // validates its own setting.
            foreach (Setting setting in new Setting[] { minConnInt, maxConnInt, peripheralLatency, supervisionTimeout })
            {
                Controls.Add(new Label { Text = setting.name + ":", Left = 5, Top = top + 3, Width = 170, TextAlign = System.Drawing.ContentAlignment.TopRight });
                setting.tbValue.Left = 180;
                setting.tbValue.Top = top;
                // The key filter only limits typing. Validating still parses the whole text, which
                // also covers an empty box.
                setting.tbValue.KeyPress += displayUtils.CheckNumericKeyPress;
                // SetValue's result is dropped and e.Cancel is never set, so focus still leaves a
                // refused box. The box is rewritten with the last accepted value instead.
                setting.tbValue.Validating += (sender, e) => SetValue(setting, setting.tbValue.Text);
                setting.lblMs.Left = 245;
                setting.lblMs.Top = top + 3;
                Controls.Add(setting.tbValue);
                Controls.Add(setting.lblMs);
                setting.Show();
                top += 24;
            }
        }

        /// <summary>
        /// Takes text or a number for a setting; anything not a number within the range is
        /// refused with a message and the field shows the previous value again.
        /// </summary>
        private bool SetValue(Setting setting, string text)
        {
            uint value;
            // uint.TryParse fails on blank text, non-digits and numbers above uint.MaxValue. These
            // cases all get the same out-of-range warning, just like "3201" for an interval.
            bool valid = uint.TryParse(text, out value) && value >= setting.min && value <= setting.max;
            if (valid)
            {
                setting.value = value;
            }
            // The box is rewritten before the warning appears, so it already shows the kept value
            // while the message box is open.
            setting.Show();
            if (!valid)
            {
                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Warning, setting.name + " '" + text + "' Is Out Of Range" +
                    Environment.NewLine + "Valid Range = " + setting.min + " - " + setting.max + Environment.NewLine, moduleName);
            }
            return valid;
        }

        /// <summary>
        /// Values from code go through the text path too. An out-of-range number therefore also
        /// raises the warning box and leaves the old value, and the caller gets no result back.
        /// </summary>
        public void SetMinConnInt(uint interval) { SetValue(minConnInt, interval.ToString()); }
        public void SetMaxConnInt(uint interval) { SetValue(maxConnInt, interval.ToString()); }
        public void SetPeripheralLatency(uint latency) { SetValue(peripheralLatency, latency.ToString()); }
        public void SetSupervisionTimeout(uint timeout) { SetValue(supervisionTimeout, timeout.ToString()); }

        public uint GetMinConnInt() { return minConnInt.value; }
        public uint GetMaxConnInt() { return maxConnInt.value; }
        public uint GetPeripheralLatency() { return peripheralLatency.value; }
        public uint GetSupervisionTimeout() { return supervisionTimeout.value; }

        /// <summary>
        /// True when min <= max and Timeout * 10 ms > (1 + Latency) * MaxInterval * 1.25 ms * 2,
        /// e.g. max interval 80, latency 0 needs a timeout above 20.
        /// </summary>
        public bool CheckConnectionSettings()
        {
            // The test stays in integers by multiplying both sides by 0.4: timeout*10 >
            // (1+latency)*max*2.5 becomes timeout*4 > (1+latency)*max. For example, with latency 3
            // and max 400 the timeout must exceed 400 (4 s). The largest right side, 500*3200 =
            // 1,600,000, fits easily in uint.
            return minConnInt.value <= maxConnInt.value &&
                supervisionTimeout.value * 4 > (1 + peripheralLatency.value) * maxConnInt.value;
        }

        /// <summary>
        /// Only the form's direct controls are switched. Every label and text box here is added
        /// straight to Controls, so that covers all of them.
        /// </summary>
        public void UserInputControl(bool enabled)
        {
            foreach (Control control in Controls)
            {
                control.Enabled = enabled;
            }
        }
    }
}
