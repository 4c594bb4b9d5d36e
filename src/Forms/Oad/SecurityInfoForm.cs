/*
 * Shows an image header's security segment: version, time stamp or counter, signer information and
 * signature. The constructor keeps the result of DataUtils.DeepCopy of the given segment in the
 * public segment field and points securityInfo at its segmentData. On Load it embeds a
 * SegmentInfoForm for the segment header in plSegmentInfo and fills the hex boxes. Each box's
 * Validating event runs TextboxValidation, which parses the hex text and writes the value into
 * securityInfo. OK validates the signer and signature boxes again before closing with
 * DialogResult.OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms.Oad
{
    public partial class SecurityInfoForm : Form
    {
        #region Local Variables ...

        private const string moduleName = "SecurityInfoForm";

        private MsgBox msgBox = new MsgBox();
        private DisplayUtils displayUtils = new DisplayUtils();
        /// <summary>
        /// The constructor replaces this initial object with the segment's own security data, so
        /// edits go into segment.segmentData.
        /// </summary>
        private ImageHdr.SecurityInfo securityInfo = new ImageHdr.SecurityInfo();
        private DataUtils dataUtils = new DataUtils();

        public ImageHdr.Segment segment;
        private SegmentInfoForm segmentInfoForm;
        private DeviceForm devForm;

        #endregion

        /// <summary>
        /// Private, so the form can only be built from a segment and a device form.
        /// </summary>
        private SecurityInfoForm()
        {
        }

        public SecurityInfoForm(ImageHdr.Segment mySegment, DeviceForm deviceForm)
        {
            segment = DataUtils.DeepCopy<ImageHdr.Segment>(mySegment);
            // The as cast gives null if segmentData is another type. Load then throws on
            // securityInfo, reports the error and cancels the dialog.
            securityInfo = segment.segmentData as ImageHdr.SecurityInfo;
            devForm = deviceForm;

            InitializeComponent();
            LoadToolTips();

            // Clicking Cancel then does not fire Validating on the focused box. Without this, a
            // box holding bad text would set e.Cancel and block the click.
            btnCancel.CausesValidation = false;
        }
        
        private void SecurityInfoForm_Load(object sender, EventArgs e)
        {
            try
            {
                //Display Segment Header Info ...
                segmentInfoForm = new SegmentInfoForm(ref segment.segmentInfo, devForm);
                // A form must stop being top-level before it can be given a control Parent;
                // setting Parent first throws.
                segmentInfoForm.TopLevel = false;
                segmentInfoForm.Parent = plSegmentInfo;
                segmentInfoForm.Visible = true;
                // Fills the 370 by 103 panel, with border, icon and control box removed, so the
                // header form looks like part of this dialog.
                segmentInfoForm.Dock = DockStyle.Fill;
                segmentInfoForm.ControlBox = false;
                segmentInfoForm.ShowIcon = false;
                segmentInfoForm.FormBorderStyle = FormBorderStyle.None;
                segmentInfoForm.StartPosition = FormStartPosition.CenterParent;
                segmentInfoForm.Show();

                //Display Security Info Data ...
                tbVersion.Text = securityInfo.signature.version.ToString("X2");
                // The decimal label sits beside the hex box, so a version of 10 shows "0A" and
                // "10".
                lblVersionDec.Text = securityInfo.signature.version.ToString();

                //If this is unit testing change this item to editable ...
                if (SharedAppObjs.unitTest)
                {
                    tbVersion.ReadOnly = false;
                }

                // X8 pads to the box's MaxLength of 8, so 4096 shows as "00001000".
                tbTimeStampCounter.Text = securityInfo.signature.timeStampCounter.ToString("X8");
                lblTimeStampCounterDec.Text = securityInfo.signature.timeStampCounter.ToString();

                //If this is unit testing change this item to editable ...
                if (SharedAppObjs.unitTest)
                {
                    tbTimeStampCounter.ReadOnly = false;
                }

                // MaxLength only limits typed input, so text set here is not cut to 16 characters.
                tbSignerInfo.Text = dataUtils.GetStringFromBytes(securityInfo.signature.signatureInfo.signerInfo);

                //If this is unit testing change this item to editable ...
                if (SharedAppObjs.unitTest)
                {
                    tbSignerInfo.ReadOnly = false;
                }

                tbSignature.Text = dataUtils.GetStringFromBytes(securityInfo.signature.signatureInfo.signature);

                //If this is unit testing change this item to editable ...
                if (SharedAppObjs.unitTest)
                {
                    tbSignature.ReadOnly = false;
                }
            }
            catch (Exception ex)
            {
                string msg = "Error Loading Security Information";
                // DisplayException takes msg by ref, so the text passed to DisplayMsg is whatever
                // it leaves there.
                displayUtils.DisplayException(SharedObjects.mainWin, ref msg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
                // On a form shown modally, setting DialogResult also closes it.
                DialogResult = DialogResult.Cancel;
            }
        }

        private void SecurityInfoForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
        
        private void LoadToolTips()
        {
            ToolTip toolTip = new ToolTip();
            // ShowAlways lets the tips show even while this dialog is not the active window.
            toolTip.ShowAlways = true;

            toolTip.SetToolTip(tbVersion, "Security Version");
            toolTip.SetToolTip(tbTimeStampCounter, "Timestamp Or Counter Value");
            toolTip.SetToolTip(tbSignerInfo, "Signer Infomation");
            toolTip.SetToolTip(tbSignature, "Signature");
        }

        private void Hex_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The same DisplayUtils.CheckHexKeyPress filter serves all four boxes; setting
            // e.Handled in it drops a key.
            displayUtils.CheckHexKeyPress(sender, e);
        }

        private void ValidatingError(string inputName, Exception ex)
        {
            // inputName comes from the box name, so an error in tbVersion reads "Error Processing
            // Version Entry".
            string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                ex.Message + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
        }

        private void EmptyError(string inputName)
        {
            string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                "Input Area Cannot Be Empty" + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
        }

        private void Textbox_Validating(object sender, CancelEventArgs e)
        {
            // A sender that is not a TextBox is ignored, and focus may leave.
            TextBox tb = sender as TextBox;

            if (tb != null)
            {
                if (!TextboxValidation(tb))
                {
                    // Cancelling keeps focus in the box until its text passes validation.
                    e.Cancel = true;
                }
            }
        }

        private bool TextboxValidation(TextBox textBox)
        {
            // Stays false for empty text, for a box name matched by no branch, and when
            // GetHexBytes rejects the text.
            bool isValid = false;

            if (textBox != null)
            {
                // For example, "tbTimeStampCounter" becomes "TimeStampCounter" for error messages.
                string inputName = textBox.Name.Replace("tb", "");

                try
                {
                    //Make sure the text box do not have empty ...
                    if (string.IsNullOrEmpty(textBox.Text))
                    {
                        EmptyError(inputName);
                    }
                    else
                    {
                        byte byteData = 0;
                        ushort ushortData = 0;
                        uint uintData = 0;

                        // MaxLength picks the width: 2 parses a byte, 4 a ushort, and 6 or 8 a
                        // uint. The text is rewritten as padded upper-case hex, so "a" in the
                        // version box becomes "0A". Bad or too-large input throws FormatException
                        // or OverflowException, which the catch below reports. The 16 and 128
                        // character boxes match no width here and are parsed as byte arrays
                        // further down.
                        if (textBox.MaxLength == 2)
                        {
                            byteData = Convert.ToByte(textBox.Text, 16);
                            textBox.Text = byteData.ToString("X2");
                        }
                        else if (textBox.MaxLength == 4)
                        {
                            ushortData = Convert.ToUInt16(textBox.Text, 16);
                            textBox.Text = ushortData.ToString("X4");
                        }
                        else if (textBox.MaxLength == 6)
                        {
                            uintData = Convert.ToUInt32(textBox.Text, 16);
                            textBox.Text = uintData.ToString("X6");
                        }
                        else if (textBox.MaxLength == 8)
                        {
                            uintData = Convert.ToUInt32(textBox.Text, 16); 
                            textBox.Text = uintData.ToString("X8");
                        }

                        //Validate each text box individually ...
                        if (textBox.Name == tbVersion.Name)
                        {
                            securityInfo.signature.version = byteData;
                            lblVersionDec.Text = securityInfo.signature.version.ToString();
                            isValid = true;
                        }
                        else if (textBox.Name == tbTimeStampCounter.Name)
                        {
                            securityInfo.signature.timeStampCounter = uintData;
                            lblTimeStampCounterDec.Text = securityInfo.signature.timeStampCounter.ToString();
                            isValid = true;
                        }
                        else if (textBox.Name == tbSignerInfo.Name)
                        {
                            // GetHexBytes shows its own message and returns null for odd or
                            // too-short input, so isValid stays false with no second message.
                            byte[] newData = GetHexBytes(textBox.Text, inputName);

                            // The array is cleared first so a short entry leaves zeros, not old
                            // bytes, after it. If newData is longer than the stored array,
                            // Array.Copy throws ArgumentException, which the catch reports.
                            if ((newData != null) && (newData.Length > 0))
                            {
                                //Delete the old data first ...
                                Array.Clear(securityInfo.signature.signatureInfo.signerInfo, 0,
                                    securityInfo.signature.signatureInfo.signerInfo.Length);

                                //Then copy the new data in ...
                                Array.Copy(newData, securityInfo.signature.signatureInfo.signerInfo, newData.Length);

                                //Set the text box to the new data ...
                                textBox.Text = dataUtils.GetStringFromBytes(securityInfo.signature.signatureInfo.signerInfo);
                                // The box is redrawn from the whole stored array, not from the
                                // typed text, so it shows every stored byte, including cleared
                                // ones.
                                isValid = true;
                            }
                        }
                        else if (textBox.Name == tbSignature.Name)
                        {
                            byte[] newData = GetHexBytes(textBox.Text, inputName);

                            // Same clear, copy and redraw steps as the signer box, applied to the
                            // signature array.
                            if ((newData != null) && (newData.Length > 0))
                            {
                                //Delete the old data first ...
                                Array.Clear(securityInfo.signature.signatureInfo.signature, 0,
                                    securityInfo.signature.signatureInfo.signature.Length);

                                //Then copy the new data in ...
                                Array.Copy(newData, securityInfo.signature.signatureInfo.signature, newData.Length);

                                //Set the text box to the new data ...
                                textBox.Text = dataUtils.GetStringFromBytes(securityInfo.signature.signatureInfo.signature);
                                isValid = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse, copy and message errors all end here. They are reported with the
                    // exception text, and the box stays invalid.
                    ValidatingError(inputName, ex);
                    isValid = false;
                }
            }
            return (isValid);
        }

        private byte[] GetHexBytes(string hexStr, string inputName)
        {
            byte[] hexData = null;

            if (!string.IsNullOrEmpty(hexStr))
            {
               try
                {
                    // An odd length or a single character is refused, since each byte needs two
                    // digits. "ABC" fails here, while "ABCD" goes on.
                    if (hexStr.Length < 2)
                    {
                        string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                            "The Minimum Number Of Characters Is 2" + Environment.NewLine;

                        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                    }
                    else if (hexStr.Length % 2 != 0) 
                    {
                        string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                            "The Number Of Characters Must Be A Even Number" + Environment.NewLine;

                        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                    }
                    else
                    {
                        string tempStr = string.Empty;
                        //Add a space every 2 characters ...
                        for (int i = 0; i < hexStr.Length; i += 2)
                        {
                            // Splits the text into spaced pairs, so "1A2B" becomes "1A 2B " (with
                            // a trailing space) for DataUtils.GetHexBytes.
                            tempStr = tempStr + hexStr[i] + hexStr[i + 1] + " ";
                        }

                        hexData = dataUtils.GetHexBytes(tempStr, null);
                    }
                }
                catch (Exception ex)
                {
                    string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine +
                        ex.Message + Environment.NewLine;

                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);

                    hexData = null;
                }
            }

            return (hexData);
        }
                
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Both byte-array boxes are parsed and stored again from their current text. Because
            // && short-circuits, the signature is not checked when the signer fails, and the
            // dialog stays open.
            if (TextboxValidation(tbSignerInfo) &&
                TextboxValidation(tbSignature))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Changes already stored by Validating stay in segment; this only sets the result and
            // closes.
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
