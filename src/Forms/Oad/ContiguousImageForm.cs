/*
 * Lets the user view and edit a segment whose data is a contiguous image, working on the value
 * returned by DataUtils.DeepCopy and exposing it through the public segment field. On load, a
 * SegmentInfoForm is embedded in the panel to handle the shared segment info, and the start
 * address and image length are shown in both hex and decimal. Hex validation reformats the start
 * address text and writes it back into the image. OK and Cancel only set DialogResult, so the
 * caller decides whether to use segment.
 */
using System;
using System.Windows.Forms;

using GaldaRo;

namespace BTool.Forms.Oad
{
    public partial class ContiguousImageForm : Form
    {
        private const string moduleName = "ContiguousImageForm";
        private MsgBox msgBox = new MsgBox();
        private DisplayUtils displayUtils = new DisplayUtils();

        private ImageHdr.ContiguousImage contiguousImage = new ImageHdr.ContiguousImage();

        public ImageHdr.Segment segment = new ImageHdr.Segment();
        private SegmentInfoForm segmentInfoForm;

        private DeviceForm devForm;

        private ContiguousImageForm() { }

        public ContiguousImageForm(ImageHdr.Segment mySegment, DeviceForm deviceForm)
        {
            segment     = DataUtils.DeepCopy(mySegment);
            // The `as` cast gives null if segmentData is not a contiguous image; Load then throws
            // on first use, and its catch cancels the dialog. Because the variable refers to the
            // object inside segment, later edits to startAddr show through segment.segmentData.
            contiguousImage = segment.segmentData as ImageHdr.ContiguousImage;

            this.devForm = deviceForm;

            InitializeComponent();
            LoadToolTips();
            // Lets Cancel be clicked while a textbox is failing validation, which would otherwise
            // hold focus.
            btnCancel.CausesValidation = false;
        }

        private void ContiguousImageForm_Load(object sender, EventArgs e)
        {
            try
            {
                // segmentInfo is passed by reference, so the child form gets the field's storage
                // location in segment rather than a copy of its value.
                segmentInfoForm = new SegmentInfoForm(ref segment.segmentInfo, devForm);
                // A form must stop being top-level before it can be parented inside another
                // control such as the panel.
                segmentInfoForm.TopLevel = false;
                segmentInfoForm.Parent = plSegmentInfo;

                segmentInfoForm.Visible = true;
                segmentInfoForm.Dock = DockStyle.Fill;
                segmentInfoForm.ControlBox    = false;
                segmentInfoForm.ShowIcon      = false;
                segmentInfoForm.FormBorderStyle     = FormBorderStyle.None;
                segmentInfoForm.StartPosition = FormStartPosition.CenterParent;
                segmentInfoForm.Show();

                tbStartAddress.Text    = contiguousImage.startAddr.ToString("X8");
                lblStartAddressDec.Text = contiguousImage.startAddr.ToString();

                // The start address is editable only in unit-test mode; otherwise the designer
                // leaves it read-only and out of the tab order.
                if (SharedAppObjs.unitTest == true)
                {
                    tbStartAddress.ReadOnly = false;
                }

                // X8 pads to eight hex digits, e.g. a 4096-byte image shows 00001000, with 4096 in
                // the decimal label.
                tbImageLength.Text    = contiguousImage.image.Length.ToString("X8");
                lblImageLengthDec.Text = contiguousImage.image.Length.ToString();
            }
            catch (Exception err)
            {
                string msg = "Error Loading Contiguous Image";
                displayUtils.DisplayException(SharedObjects.mainWin, ref msg, err, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
                // Setting DialogResult on a modal form closes it, so a load failure ends the
                // dialog as cancelled.
                DialogResult = System.Windows.Forms.DialogResult.Cancel;
            }
        }

        private void ContiguousImageForm_FormClosing(object sender, FormClosingEventArgs e) { }

        private void LoadToolTips()
        {
            ToolTip toolTip1 = new ToolTip();
            toolTip1.ShowAlways = true;
            toolTip1.SetToolTip(this.tbStartAddress, "Start Address");
            toolTip1.SetToolTip(this.tbImageLength, "Image Length");
        }

        private void Hex_KeyPress(object sender, KeyPressEventArgs e)
        {
            displayUtils.CheckHexKeyPress(sender, e);
        }

        private void ValidatingError(string inputName, System.ComponentModel.CancelEventArgs e, Exception ex)
        {
            // Cancelling the event keeps focus in the textbox until the entry is corrected.
            e.Cancel = true;
            string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                         ex.Message + Environment.NewLine;
            msgBox.UserMsgBox(this, MsgBox.MsgTypes.Error, msg, moduleName);
        }

        private void EmptyError(string inputName, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                         "Input Area Cannot Be Empty" + Environment.NewLine;
            msgBox.UserMsgBox(this, MsgBox.MsgTypes.Error, msg, moduleName);
        }

        private void Textbox_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl != null)
            {
                TextBox tb = sender as TextBox;
                if (tb != null)
                {
                    // Strips the prefix for messages, e.g. tbStartAddress becomes StartAddress.
                    string inputName = tb.Name.Replace("tb", "");

                    try
                    {
                        if (string.IsNullOrEmpty(tb.Text))
                        {
                            EmptyError(inputName, e);
                        }
                        else
                        {
                            byte convertByte = 0x00;
                            ushort convertWord = 0x0000;
                            uint convertDWord = 0x00000000;

                            // MaxLength picks the parse width; e.g. "1a00" in an 8-wide box
                            // becomes 0x1A00 and is shown as 00001A00. Bad hex digits or
                            // out-of-range values throw and are reported by ValidatingError. Other
                            // widths leave the text unchanged.
                            if (tb.MaxLength == 2)
                            {
                                convertByte = Convert.ToByte(tb.Text, 16);
                                tb.Text = convertByte.ToString("X2");
                            }
                            else if (tb.MaxLength == 4)
                            {
                                convertWord = Convert.ToUInt16(tb.Text, 16);
                                tb.Text = convertWord.ToString("X4");
                            }
                            else if (tb.MaxLength == 6)
                            {
                                convertDWord = Convert.ToUInt32(tb.Text, 16);
                                tb.Text = convertDWord.ToString("X6");
                            }
                            else if (tb.MaxLength == 8)
                            {
                                convertDWord = Convert.ToUInt32(tb.Text, 16);
                                tb.Text = convertDWord.ToString("X8");
                            }

                            // Only the start address is written back, and only from convertDWord,
                            // which is set by the 6- and 8-wide branches. The image length is
                            // display-only.
                            if (tb.Name == tbStartAddress.Name)
                            {
                                contiguousImage.startAddr = convertDWord;
                                lblStartAddressDec.Text = contiguousImage.startAddr.ToString();
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        ValidatingError(inputName, e, err);
                    }
                }
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // The caller reads the edited segment only after an OK result.
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
    }
}
