/*
 * Edits one non-contiguous image segment in a dialog. The constructor deep-copies the segment it
 * is given and takes that copy's segment data as the image object, so edits made here land in the
 * public segment copy and not in the caller's original. On load, a SegmentInfoForm is embedded in
 * a panel for the segment's info. The start address, image length and CRC are shown in hex, with
 * decimal beside the address and length. Validating handlers parse hex entries and write the start
 * address and CRC back into the image object.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using GaldaRo;


namespace BTool.Forms.Oad
{
	public class NonContiguousImageForm : Form
	{
		// Used to display module in any messages or exceptions
		private const string moduleName = "NonContiguousImageForm";

		private MsgBox msgBox = new MsgBox();
		private DisplayUtils displayUtils = new DisplayUtils();

		/// <summary>
		/// Edited copy of the segment; its segment data is the same object as nonContiguousImage,
		/// so validated edits show up here.
		/// </summary>
		public ImageHdr.Segment segment;
		private ImageHdr.NonContiguousImage nonContiguousImage = new ImageHdr.NonContiguousImage();
		private SegmentInfoForm segmentInfoForm;
		private DeviceForm devForm;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox gbSegmentData;
		private System.Windows.Forms.Panel plSegmentInfo;
		private System.Windows.Forms.Label lblImageLengthDec;
		private System.Windows.Forms.TextBox tbStartAddress;
		private System.Windows.Forms.TextBox tbImageLength;
		private System.Windows.Forms.Label lblStartAddress;
		private System.Windows.Forms.Label lblImageLengthAddr;
		private System.Windows.Forms.Label lblStartAddressDec;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.TextBox tbCrc;
		private System.Windows.Forms.Label lblCrc;

		private NonContiguousImageForm() { }

		public NonContiguousImageForm(ImageHdr.Segment mySegment, DeviceForm deviceForm)
		{
			segment = DataUtils.DeepCopy(mySegment);
			nonContiguousImage = segment.segmentData as ImageHdr.NonContiguousImage;
			devForm = deviceForm;
			
			InitializeComponent();
			LoadToolTips();

			// Lets Cancel be clicked while a box holds an invalid entry, since that box's
			// Validating would otherwise cancel the focus change and keep the dialog open.
			btnCancel.CausesValidation = false;
		}

		private void NonContiguousImageForm_Load(object sender, EventArgs e)
		{
			try
			{
				// Passes the copy's segment info by reference so the embedded form edits the copy;
				// the settings below turn it into a borderless child that fills the panel.
				segmentInfoForm = new SegmentInfoForm(ref segment.segmentInfo, devForm);
				segmentInfoForm.TopLevel = false;
				segmentInfoForm.Parent = plSegmentInfo;
				segmentInfoForm.Visible = true;
				segmentInfoForm.Dock = DockStyle.Fill;
				segmentInfoForm.ControlBox = false;
				segmentInfoForm.ShowIcon = false;
				segmentInfoForm.FormBorderStyle = FormBorderStyle.None;
				segmentInfoForm.StartPosition = FormStartPosition.CenterParent;
				segmentInfoForm.Show();

				tbStartAddress.Text = nonContiguousImage.startAddr.ToString("X8");
				lblStartAddressDec.Text = nonContiguousImage.startAddr.ToString();
				// Start address and CRC are read-only from the designer and become editable only
				// when the unit test flag is set.
				if (SharedAppObjs.unitTest == true)
				{
					tbStartAddress.ReadOnly = false;
				}

				tbImageLength.Text = nonContiguousImage.image.Length.ToString("X8");
				lblImageLengthDec.Text = nonContiguousImage.image.Length.ToString();

				tbCrc.Text = nonContiguousImage.crc.ToString("X8");
				if (SharedAppObjs.unitTest == true)
				{
					tbCrc.ReadOnly = false;
				}
			}
			catch (Exception ex)
			{
				string message = "Error Loading NonContiguous Image";
				displayUtils.DisplayException(SharedObjects.mainWin, ref message, ex, moduleName);
				devForm.DisplayMsg(SharedAppObjs.MsgType.Error, message);
				// Ends a modal showing of the dialog with Cancel after the failure has been
				// reported.
				this.DialogResult = DialogResult.Cancel;
			}
		}

		private void NonContiguousImageForm_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void LoadToolTips()
		{
			ToolTip toolTip = new ToolTip();
			toolTip.ShowAlways = true;
			toolTip.SetToolTip(tbStartAddress, "Start Address");
			toolTip.SetToolTip(tbImageLength, "Image Length");
			toolTip.SetToolTip(tbCrc, "CRC");
		}

		private void Hex_KeyPress(object sender, KeyPressEventArgs e)
		{
			displayUtils.CheckHexKeyPress(sender, e);
		}

		private void ValidatingError(string inputName, CancelEventArgs e, Exception ex)
		{
			// Cancelling keeps focus in the box until a valid entry is given.
			e.Cancel = true;
			string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine + ex.Message + Environment.NewLine;
			msgBox.UserMsgBox(this, MsgBox.MsgTypes.Error, msg, moduleName);
		}

		private void EmptyError(string inputName, CancelEventArgs e)
		{
			e.Cancel = true;
			string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine + "Input Area Cannot Be Empty" + Environment.NewLine;
			msgBox.UserMsgBox(this, MsgBox.MsgTypes.Error, msg, moduleName);
		}

		private void Textbox_Validating(object sender, CancelEventArgs e)
		{
			TextBox tb = sender as TextBox;
			if (tb != null)
			{
				// Turns the control name into a label for messages, e.g. tbStartAddress becomes
				// StartAddress.
				string inputName = tb.Name.Replace("tb", "");
				try
				{
					if (String.IsNullOrEmpty(tb.Text) == true)
					{
						EmptyError(inputName, e);
					}
					else
					{
						byte newByte = 0;
						ushort newUInt16 = 0;
						uint newUInt32 = 0;
						// Chooses the parse width from the box's MaxLength; Convert throws on
						// non-hex text or on a value too large for the type, which lands in
						// ValidatingError. Example with MaxLength 8: text 1A parses to 26 and is
						// rewritten as 0000001A, and for the start address the decimal label shows
						// 26.
						if (tb.MaxLength == 2)
						{
							newByte = Convert.ToByte(tb.Text, 16);
							tb.Text = newByte.ToString("X2");
						}
						else if (tb.MaxLength == 4)
						{
							newUInt16 = Convert.ToUInt16(tb.Text, 16);
							tb.Text = newUInt16.ToString("X4");
						}
						else if (tb.MaxLength == 6)
						{
							newUInt32 = Convert.ToUInt32(tb.Text, 16);
							tb.Text = newUInt32.ToString("X6");
						}
						else if (tb.MaxLength == 8)
						{
							newUInt32 = Convert.ToUInt32(tb.Text, 16);
							tb.Text = newUInt32.ToString("X8");
						}

						// Only the start address and CRC are stored back; the image length box has
						// no Validating handler and stays display-only.
						if (tb.Name == tbStartAddress.Name)
						{
							nonContiguousImage.startAddr = newUInt32;
							lblStartAddressDec.Text = nonContiguousImage.startAddr.ToString();
						}
						else if (tb.Name == tbCrc.Name)
						{
							nonContiguousImage.crc = newUInt32;
						}
					}
				}
				catch (Exception ex)
				{
					ValidatingError(inputName, e, ex);
				}
			}
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// Setting DialogResult before Close tells the caller which button ended the dialog.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NonContiguousImageForm));
			this.gbSegmentData = new System.Windows.Forms.GroupBox();
			this.tbCrc = new System.Windows.Forms.TextBox();
			this.lblCrc = new System.Windows.Forms.Label();
			this.plSegmentInfo = new System.Windows.Forms.Panel();
			this.lblImageLengthDec = new System.Windows.Forms.Label();
			this.tbStartAddress = new System.Windows.Forms.TextBox();
			this.tbImageLength = new System.Windows.Forms.TextBox();
			this.lblStartAddress = new System.Windows.Forms.Label();
			this.lblImageLengthAddr = new System.Windows.Forms.Label();
			this.lblStartAddressDec = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.gbSegmentData.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbSegmentData
			// 
			this.gbSegmentData.Controls.Add(this.tbCrc);
			this.gbSegmentData.Controls.Add(this.lblCrc);
			this.gbSegmentData.Controls.Add(this.plSegmentInfo);
			this.gbSegmentData.Controls.Add(this.lblImageLengthDec);
			this.gbSegmentData.Controls.Add(this.tbStartAddress);
			this.gbSegmentData.Controls.Add(this.tbImageLength);
			this.gbSegmentData.Controls.Add(this.lblStartAddress);
			this.gbSegmentData.Controls.Add(this.lblImageLengthAddr);
			this.gbSegmentData.Controls.Add(this.lblStartAddressDec);
			this.gbSegmentData.Location = new System.Drawing.Point(12, 12);
			this.gbSegmentData.Name = "gbSegmentData";
			this.gbSegmentData.Size = new System.Drawing.Size(380, 203);
			this.gbSegmentData.TabIndex = 90;
			this.gbSegmentData.TabStop = false;
			this.gbSegmentData.Text = "Segment Data";
			// 
			// tbCrc
			// 
			this.tbCrc.Location = new System.Drawing.Point(168, 171);
			this.tbCrc.MaxLength = 8;
			this.tbCrc.Name = "tbCrc";
			this.tbCrc.ReadOnly = true;
			this.tbCrc.Size = new System.Drawing.Size(75, 20);
			this.tbCrc.TabIndex = 90;
			this.tbCrc.TabStop = false;
			this.tbCrc.Text = "DDDDDDDD";
			this.tbCrc.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
			this.tbCrc.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
			// 
			// lblCrc
			// 
			this.lblCrc.AutoSize = true;
			this.lblCrc.Location = new System.Drawing.Point(112, 174);
			this.lblCrc.Name = "lblCrc";
			this.lblCrc.Size = new System.Drawing.Size(49, 13);
			this.lblCrc.TabIndex = 89;
			this.lblCrc.Text = "CRC:  0x";
			// 
			// plSegmentInfo
			// 
			this.plSegmentInfo.Location = new System.Drawing.Point(5, 17);
			this.plSegmentInfo.Name = "plSegmentInfo";
			this.plSegmentInfo.Size = new System.Drawing.Size(370, 103);
			this.plSegmentInfo.TabIndex = 80;
			// 
			// lblImageLengthDec
			// 
			this.lblImageLengthDec.AutoSize = true;
			this.lblImageLengthDec.Location = new System.Drawing.Point(251, 149);
			this.lblImageLengthDec.Name = "lblImageLengthDec";
			this.lblImageLengthDec.Size = new System.Drawing.Size(45, 13);
			this.lblImageLengthDec.TabIndex = 88;
			this.lblImageLengthDec.Text = "Decimal";
			// 
			// tbStartAddress
			// 
			this.tbStartAddress.Location = new System.Drawing.Point(168, 121);
			this.tbStartAddress.MaxLength = 8;
			this.tbStartAddress.Name = "tbStartAddress";
			this.tbStartAddress.ReadOnly = true;
			this.tbStartAddress.Size = new System.Drawing.Size(77, 20);
			this.tbStartAddress.TabIndex = 82;
			this.tbStartAddress.TabStop = false;
			this.tbStartAddress.Text = "DDDDDDDD";
			this.tbStartAddress.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
			this.tbStartAddress.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
			// 
			// tbImageLength
			// 
			this.tbImageLength.Location = new System.Drawing.Point(168, 146);
			this.tbImageLength.MaxLength = 8;
			this.tbImageLength.Name = "tbImageLength";
			this.tbImageLength.ReadOnly = true;
			this.tbImageLength.Size = new System.Drawing.Size(77, 20);
			this.tbImageLength.TabIndex = 87;
			this.tbImageLength.TabStop = false;
			this.tbImageLength.Text = "DDDDDDDD";
			// 
			// lblStartAddress
			// 
			this.lblStartAddress.AutoSize = true;
			this.lblStartAddress.Location = new System.Drawing.Point(71, 124);
			this.lblStartAddress.Name = "lblStartAddress";
			this.lblStartAddress.Size = new System.Drawing.Size(90, 13);
			this.lblStartAddress.TabIndex = 81;
			this.lblStartAddress.Text = "Start Address:  0x";
			// 
			// lblImageLengthAddr
			// 
			this.lblImageLengthAddr.AutoSize = true;
			this.lblImageLengthAddr.Location = new System.Drawing.Point(69, 149);
			this.lblImageLengthAddr.Name = "lblImageLengthAddr";
			this.lblImageLengthAddr.Size = new System.Drawing.Size(92, 13);
			this.lblImageLengthAddr.TabIndex = 86;
			this.lblImageLengthAddr.Text = "Image Length:  0x";
			// 
			// lblStartAddressDec
			// 
			this.lblStartAddressDec.AutoSize = true;
			this.lblStartAddressDec.Location = new System.Drawing.Point(251, 124);
			this.lblStartAddressDec.Name = "lblStartAddressDec";
			this.lblStartAddressDec.Size = new System.Drawing.Size(45, 13);
			this.lblStartAddressDec.TabIndex = 83;
			this.lblStartAddressDec.Text = "Decimal";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(257, 234);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 28);
			this.btnCancel.TabIndex = 92;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.SystemColors.Control;
			this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnOk.Location = new System.Drawing.Point(47, 234);
			this.btnOk.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 28);
			this.btnOk.TabIndex = 91;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// NonContiguousImageForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(404, 283);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.gbSegmentData);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NonContiguousImageForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Non Contiguous Image";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NonContiguousImageForm_FormClosing);
			this.Load += new System.EventHandler(this.NonContiguousImageForm_Load);
			this.gbSegmentData.ResumeLayout(false);
			this.gbSegmentData.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
