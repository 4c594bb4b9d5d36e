
/*
 * Shows and stores the OAD options: connection parameters, whether to use them, preferred block
 * size and whether to enable the image after download. On load, a ConnectionSettingsForm is
 * embedded in a panel, and it and the other controls are filled from Properties.Settings.Default.
 * OK checks the connection values through the embedded form and, only if they pass, copies every
 * control back into those settings and closes. Cancel closes without writing them.
 */
using System;
using System.Windows.Forms;

using GaldaRo;

namespace BTool.Forms.Oad
{
	public class OadOptionsForm : Form
	{
		// Used to display module in any messages or exceptions
		private const string moduleName = "OadOptionsForm";

		/// <summary>
		/// Created once with the dialog and reused as the embedded editor; Load, UserInputControl
		/// and btnOk_Click all reach into it.
		/// </summary>
		private ConnectionSettingsForm connectionSettingsForm = new ConnectionSettingsForm();
		private MsgBox msgBox = new MsgBox();

		/// <summary>
		/// Optional; when set, validation warnings from OK are also sent through it.
		/// </summary>
		public DeviceForm.DisplayMsgDelegate DisplayMsgCallback;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox gbConnectionSettings;
		private System.Windows.Forms.Panel plConnectionSettings;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.CheckBox cbUseConnSettings;
		private System.Windows.Forms.GroupBox gbBlockSize;
		private System.Windows.Forms.Label lblBlockSize;
		private System.Windows.Forms.NumericUpDown nudBlockSize;
		private System.Windows.Forms.GroupBox gbGeneral;
		private System.Windows.Forms.CheckBox cbEnableImage;

		public OadOptionsForm()
		{
			InitializeComponent();
		}

		private void OadOptionsForm_Load(object sender, EventArgs e)
		{
			LoadToolTips();

			connectionSettingsForm.TopLevel			= false;
			connectionSettingsForm.Parent			= plConnectionSettings;
			connectionSettingsForm.Visible			= true;
			connectionSettingsForm.Dock				= DockStyle.Fill;
			connectionSettingsForm.ControlBox		= false;
			connectionSettingsForm.ShowIcon			= false;
			connectionSettingsForm.FormBorderStyle	= FormBorderStyle.None;
			connectionSettingsForm.StartPosition	= FormStartPosition.CenterParent;
			connectionSettingsForm.Show();

			connectionSettingsForm.SetMinConnInt(Properties.Settings.Default.Oad_Connection_MinInterval);
			connectionSettingsForm.SetMaxConnInt(Properties.Settings.Default.Oad_Connection_MaxInterval);
			connectionSettingsForm.SetPeripheralLatency(Properties.Settings.Default.Oad_Connection_PeripheralLatency);
			connectionSettingsForm.SetSupervisionTimeout(Properties.Settings.Default.Oad_Connection_SupervisionTimeout);
			cbUseConnSettings.Checked = Properties.Settings.Default.Oad_Connection_UseConnSettings;

			// This is necessary on version upgrade as the old settings won't exist in the new config
			// unless there is an intervening version that specifically declared them
			try
			{
				// NumericUpDown.Value throws when the stored value lies outside 24 to 244, so an
				// out-of-range stored size also falls into the catch and is replaced by 244.
				nudBlockSize.Value = Properties.Settings.Default.Oad_BlockSize;

			}
			catch
			{
				// BlockSize wasn't previously defined
				nudBlockSize.Value = nudBlockSize.Maximum;	// restore default
				// The default is saved at once so later loads find a defined value.
				Properties.Settings.Default.Oad_BlockSize = (ushort)nudBlockSize.Maximum;
				Properties.Settings.Default.Save();
			}

			cbEnableImage.Checked = Properties.Settings.Default.Oad_EnableImage;
		}

		private void OadOptionsForm_FormClosing(object sender, FormClosingEventArgs e)
		{
		}

		private void LoadToolTips()
		{
			ToolTip toolTip = new ToolTip();
			toolTip.ShowAlways = true;
			toolTip.SetToolTip(cbUseConnSettings, "Use The Connection Setting During OAD" + Environment.NewLine + "(Default = Checked)");
			toolTip.SetToolTip(btnOk, "Apply Changes And Close Dialog");
			toolTip.SetToolTip(btnCancel, "Cancel Changes And Close Dialog");
			toolTip.SetToolTip(nudBlockSize, "Set The OAD Block Size" + Environment.NewLine
										   + "(Valid Range = " + nudBlockSize.Minimum.ToString() + " - " + nudBlockSize.Maximum.ToString() + ")");
			toolTip.SetToolTip(cbEnableImage, "Enable The Image After Download");
		}

		/// <summary>
		/// Enables or disables every input as one group, including the embedded connection
		/// settings; with false, the dialog can't be changed or dismissed with its own buttons.
		/// </summary>
		public void UserInputControl(bool enabled)
		{
			cbUseConnSettings.Enabled = enabled;
			btnOk.Enabled = enabled;
			btnCancel.Enabled = enabled;
			nudBlockSize.Enabled = enabled;
			cbEnableImage.Enabled = enabled;

			connectionSettingsForm.UserInputControl(enabled);
		}

		private void btnOk_Click(object sender, EventArgs e)
		{
			// A failed check shows a warning through the callback when one is set and in a message
			// box, then returns with the dialog still open and no setting changed.
			if (connectionSettingsForm.CheckConnectionSettings() == false)
			{
				string msg = "Connection Settings Being Set Are Invalid" + Environment.NewLine
						   + "Valid Settings Must Pass The Following Test" + Environment.NewLine
						   + "Timeout > ((1 + Latency) * (Interval * 2))" + Environment.NewLine;
				if (DisplayMsgCallback != null)
				{
					DisplayMsgCallback(SharedAppObjs.MsgType.Warning, msg);
				}
				msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Warning, msg, moduleName);
				return;
			}

			// Writes the in-memory settings; this method itself does not call Save.
			Properties.Settings.Default.Oad_Connection_MinInterval = connectionSettingsForm.GetMinConnInt();
			Properties.Settings.Default.Oad_Connection_MaxInterval = connectionSettingsForm.GetMaxConnInt();
			Properties.Settings.Default.Oad_Connection_PeripheralLatency = connectionSettingsForm.GetPeripheralLatency();
			Properties.Settings.Default.Oad_Connection_SupervisionTimeout = connectionSettingsForm.GetSupervisionTimeout();
			Properties.Settings.Default.Oad_Connection_UseConnSettings = cbUseConnSettings.Checked;
			// The cast stays in range because the control limits its value to 24 to 244.
			Properties.Settings.Default.Oad_BlockSize = (ushort)nudBlockSize.Value;
			Properties.Settings.Default.Oad_EnableImage = cbEnableImage.Checked;

			// Close this dialog
			this.Close();
		}

		/// <summary>
		/// Closing here leaves the settings as they were, so edits in the controls are dropped.
		/// </summary>
		private void btnCancel_Click(object sender, EventArgs e)
		{
			// Close this dialog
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OadOptionsForm));
			this.gbConnectionSettings = new System.Windows.Forms.GroupBox();
			this.cbUseConnSettings = new System.Windows.Forms.CheckBox();
			this.plConnectionSettings = new System.Windows.Forms.Panel();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.gbBlockSize = new System.Windows.Forms.GroupBox();
			this.lblBlockSize = new System.Windows.Forms.Label();
			this.nudBlockSize = new System.Windows.Forms.NumericUpDown();
			this.gbGeneral = new System.Windows.Forms.GroupBox();
			this.cbEnableImage = new System.Windows.Forms.CheckBox();
			this.gbConnectionSettings.SuspendLayout();
			this.gbBlockSize.SuspendLayout();
			this.gbGeneral.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbConnectionSettings
			// 
			this.gbConnectionSettings.Controls.Add(this.cbUseConnSettings);
			this.gbConnectionSettings.Controls.Add(this.plConnectionSettings);
			this.gbConnectionSettings.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbConnectionSettings.Location = new System.Drawing.Point(14, 10);
			this.gbConnectionSettings.Name = "gbConnectionSettings";
			this.gbConnectionSettings.Size = new System.Drawing.Size(367, 155);
			this.gbConnectionSettings.TabIndex = 0;
			this.gbConnectionSettings.TabStop = false;
			this.gbConnectionSettings.Text = "Connection Settings";
			// 
			// cbUseConnSettings
			// 
			this.cbUseConnSettings.AutoSize = true;
			this.cbUseConnSettings.Location = new System.Drawing.Point(65, 129);
			this.cbUseConnSettings.Name = "cbUseConnSettings";
			this.cbUseConnSettings.Size = new System.Drawing.Size(236, 17);
			this.cbUseConnSettings.TabIndex = 1;
			this.cbUseConnSettings.Text = "Use These Connection Settings During OAD";
			this.cbUseConnSettings.UseVisualStyleBackColor = true;
			// 
			// plConnectionSettings
			// 
			this.plConnectionSettings.Location = new System.Drawing.Point(6, 21);
			this.plConnectionSettings.Name = "plConnectionSettings";
			this.plConnectionSettings.Size = new System.Drawing.Size(355, 100);
			this.plConnectionSettings.TabIndex = 0;
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
			this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnCancel.Location = new System.Drawing.Point(255, 318);
			this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(100, 28);
			this.btnCancel.TabIndex = 16;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOk
			// 
			this.btnOk.BackColor = System.Drawing.SystemColors.Control;
			this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.btnOk.Location = new System.Drawing.Point(44, 318);
			this.btnOk.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(100, 28);
			this.btnOk.TabIndex = 15;
			this.btnOk.Text = "OK";
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// gbBlockSize
			// 
			this.gbBlockSize.Controls.Add(this.lblBlockSize);
			this.gbBlockSize.Controls.Add(this.nudBlockSize);
			this.gbBlockSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.gbBlockSize.Location = new System.Drawing.Point(14, 174);
			this.gbBlockSize.Name = "gbBlockSize";
			this.gbBlockSize.Size = new System.Drawing.Size(367, 65);
			this.gbBlockSize.TabIndex = 17;
			this.gbBlockSize.TabStop = false;
			this.gbBlockSize.Text = "Block Size";
			// 
			// lblBlockSize
			// 
			this.lblBlockSize.AutoSize = true;
			this.lblBlockSize.Location = new System.Drawing.Point(103, 28);
			this.lblBlockSize.Name = "lblBlockSize";
			this.lblBlockSize.Size = new System.Drawing.Size(106, 13);
			this.lblBlockSize.TabIndex = 4;
			this.lblBlockSize.Text = "Preferred Block Size:";
			// 
			// nudBlockSize
			// 
			this.nudBlockSize.Location = new System.Drawing.Point(215, 25);
			this.nudBlockSize.Maximum = new decimal(new int[] { 244, 0, 0, 0 });
			this.nudBlockSize.Minimum = new decimal(new int[] { 24, 0, 0, 0 });
			this.nudBlockSize.Name = "nudBlockSize";
			this.nudBlockSize.Size = new System.Drawing.Size(49, 20);
			this.nudBlockSize.TabIndex = 3;
			this.nudBlockSize.Value = new decimal(new int[] { 244, 0, 0, 0 });
			// 
			// gbGeneral
			// 
			this.gbGeneral.Controls.Add(this.cbEnableImage);
			this.gbGeneral.Location = new System.Drawing.Point(14, 248);
			this.gbGeneral.Name = "gbGeneral";
			this.gbGeneral.Size = new System.Drawing.Size(367, 54);
			this.gbGeneral.TabIndex = 18;
			this.gbGeneral.TabStop = false;
			this.gbGeneral.Text = "General";
			// 
			// cbEnableImage
			// 
			this.cbEnableImage.AutoSize = true;
			this.cbEnableImage.Location = new System.Drawing.Point(100, 22);
			this.cbEnableImage.Name = "cbEnableImage";
			this.cbEnableImage.Size = new System.Drawing.Size(167, 17);
			this.cbEnableImage.TabIndex = 5;
			this.cbEnableImage.Text = "Enable Image After Download";
			this.cbEnableImage.UseVisualStyleBackColor = true;
			// 
			// OadOptionsForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(394, 362);
			this.Controls.Add(this.gbBlockSize);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.gbConnectionSettings);
			this.Controls.Add(this.gbGeneral);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OadOptionsForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "OAD Options";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OadOptionsForm_FormClosing);
			this.Load += new System.EventHandler(this.OadOptionsForm_Load);
			this.gbConnectionSettings.ResumeLayout(false);
			this.gbConnectionSettings.PerformLayout();
			this.gbBlockSize.ResumeLayout(false);
			this.gbBlockSize.PerformLayout();
			this.gbGeneral.ResumeLayout(false);
			this.gbGeneral.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
