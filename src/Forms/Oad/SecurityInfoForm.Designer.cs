namespace BTool.Forms.Oad
{
    partial class SecurityInfoForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityInfoForm));
            this.gbSegmentData = new System.Windows.Forms.GroupBox();
            this.lblVersion = new System.Windows.Forms.Label();
            this.tbVersion = new System.Windows.Forms.TextBox();
            this.lblVersionDec = new System.Windows.Forms.Label();
            this.lblITimeStampCounter = new System.Windows.Forms.Label();
            this.tbTimeStampCounter = new System.Windows.Forms.TextBox();
            this.lblTimeStampCounterDec = new System.Windows.Forms.Label();
            this.lblSignerInfo = new System.Windows.Forms.Label();
            this.tbSignerInfo = new System.Windows.Forms.TextBox();
            this.lblSignature = new System.Windows.Forms.Label();
            this.tbSignature = new System.Windows.Forms.TextBox();
            this.plSegmentInfo = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.gbSegmentData.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbSegmentData
            // 
            this.gbSegmentData.Controls.Add(this.lblVersion);
            this.gbSegmentData.Controls.Add(this.tbVersion);
            this.gbSegmentData.Controls.Add(this.lblVersionDec);
            this.gbSegmentData.Controls.Add(this.lblITimeStampCounter);
            this.gbSegmentData.Controls.Add(this.tbTimeStampCounter);
            this.gbSegmentData.Controls.Add(this.lblTimeStampCounterDec);
            this.gbSegmentData.Controls.Add(this.lblSignerInfo);
            this.gbSegmentData.Controls.Add(this.tbSignerInfo);
            this.gbSegmentData.Controls.Add(this.lblSignature);
            this.gbSegmentData.Controls.Add(this.tbSignature);
            this.gbSegmentData.Controls.Add(this.plSegmentInfo);
            this.gbSegmentData.Location = new System.Drawing.Point(12, 15);
            this.gbSegmentData.Name = "gbSegmentData";
            this.gbSegmentData.Size = new System.Drawing.Size(447, 279);
            this.gbSegmentData.TabIndex = 83;
            this.gbSegmentData.TabStop = false;
            this.gbSegmentData.Text = "Segment Data";
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(100, 124);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(62, 13);
            this.lblVersion.TabIndex = 56;
            this.lblVersion.Text = "Version:  0x";
            // 
            // tbVersion
            // 
            this.tbVersion.Location = new System.Drawing.Point(168, 121);
            this.tbVersion.MaxLength = 2;
            this.tbVersion.Name = "tbVersion";
            this.tbVersion.ReadOnly = true;
            this.tbVersion.Size = new System.Drawing.Size(31, 20);
            this.tbVersion.TabIndex = 1;
            this.tbVersion.Text = "DD";
            this.tbVersion.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
            this.tbVersion.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
            // 
            // lblVersionDec
            // 
            this.lblVersionDec.AutoSize = true;
            this.lblVersionDec.Location = new System.Drawing.Point(205, 124);
            this.lblVersionDec.Name = "lblVersionDec";
            this.lblVersionDec.Size = new System.Drawing.Size(45, 13);
            this.lblVersionDec.TabIndex = 58;
            this.lblVersionDec.Text = "Decimal";
            // 
            // lblITimeStampCounter
            // 
            this.lblITimeStampCounter.AutoSize = true;
            this.lblITimeStampCounter.Location = new System.Drawing.Point(31, 149);
            this.lblITimeStampCounter.Name = "lblITimeStampCounter";
            this.lblITimeStampCounter.Size = new System.Drawing.Size(131, 13);
            this.lblITimeStampCounter.TabIndex = 59;
            this.lblITimeStampCounter.Text = "Time Stamp / Counter:  0x";
            // 
            // tbTimeStampCounter
            // 
            this.tbTimeStampCounter.Location = new System.Drawing.Point(168, 146);
            this.tbTimeStampCounter.MaxLength = 8;
            this.tbTimeStampCounter.Name = "tbTimeStampCounter";
            this.tbTimeStampCounter.ReadOnly = true;
            this.tbTimeStampCounter.Size = new System.Drawing.Size(77, 20);
            this.tbTimeStampCounter.TabIndex = 2;
            this.tbTimeStampCounter.Text = "DDDDDDDD";
            this.tbTimeStampCounter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
            this.tbTimeStampCounter.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
            // 
            // lblTimeStampCounterDec
            // 
            this.lblTimeStampCounterDec.AutoSize = true;
            this.lblTimeStampCounterDec.Location = new System.Drawing.Point(252, 149);
            this.lblTimeStampCounterDec.Name = "lblTimeStampCounterDec";
            this.lblTimeStampCounterDec.Size = new System.Drawing.Size(45, 13);
            this.lblTimeStampCounterDec.TabIndex = 61;
            this.lblTimeStampCounterDec.Text = "Decimal";
            // 
            // lblSignerInfo
            // 
            this.lblSignerInfo.AutoSize = true;
            this.lblSignerInfo.Location = new System.Drawing.Point(50, 174);
            this.lblSignerInfo.Name = "lblSignerInfo";
            this.lblSignerInfo.Size = new System.Drawing.Size(112, 13);
            this.lblSignerInfo.TabIndex = 62;
            this.lblSignerInfo.Text = "Signer Information:  0x";
            // 
            // tbSignerInfo
            // 
            this.tbSignerInfo.Location = new System.Drawing.Point(168, 171);
            this.tbSignerInfo.MaxLength = 16;
            this.tbSignerInfo.Name = "tbSignerInfo";
            this.tbSignerInfo.ReadOnly = true;
            this.tbSignerInfo.Size = new System.Drawing.Size(141, 20);
            this.tbSignerInfo.TabIndex = 3;
            this.tbSignerInfo.TabStop = false;
            this.tbSignerInfo.Text = "DDDDDDDDDDDDDDDD";
            this.tbSignerInfo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
            this.tbSignerInfo.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
            // 
            // lblSignature
            // 
            this.lblSignature.AutoSize = true;
            this.lblSignature.Location = new System.Drawing.Point(90, 202);
            this.lblSignature.Name = "lblSignature";
            this.lblSignature.Size = new System.Drawing.Size(72, 13);
            this.lblSignature.TabIndex = 65;
            this.lblSignature.Text = "Signature:  0x";
            // 
            // tbSignature
            // 
            this.tbSignature.Location = new System.Drawing.Point(167, 199);
            this.tbSignature.MaxLength = 128;
            this.tbSignature.Multiline = true;
            this.tbSignature.Name = "tbSignature";
            this.tbSignature.ReadOnly = true;
            this.tbSignature.Size = new System.Drawing.Size(267, 62);
            this.tbSignature.TabIndex = 4;
            this.tbSignature.TabStop = false;
            this.tbSignature.Text = "DDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDDD";
            this.tbSignature.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Hex_KeyPress);
            this.tbSignature.Validating += new System.ComponentModel.CancelEventHandler(this.Textbox_Validating);
            // 
            // plSegmentInfo
            // 
            this.plSegmentInfo.Location = new System.Drawing.Point(5, 17);
            this.plSegmentInfo.Name = "plSegmentInfo";
            this.plSegmentInfo.Size = new System.Drawing.Size(370, 103);
            this.plSegmentInfo.TabIndex = 0;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnCancel.Location = new System.Drawing.Point(289, 314);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 82;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.SystemColors.Control;
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.btnOk.Location = new System.Drawing.Point(81, 314);
            this.btnOk.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 28);
            this.btnOk.TabIndex = 81;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // SecurityInfoForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(470, 366);
            this.Controls.Add(this.gbSegmentData);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SecurityInfoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Security Information";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SecurityInfoForm_FormClosing);
            this.Load += new System.EventHandler(this.SecurityInfoForm_Load);
            this.gbSegmentData.ResumeLayout(false);
            this.gbSegmentData.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.GroupBox gbSegmentData;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.TextBox tbVersion;
        private System.Windows.Forms.Label lblVersionDec;
        private System.Windows.Forms.Label lblITimeStampCounter;
        private System.Windows.Forms.TextBox tbTimeStampCounter;
        private System.Windows.Forms.Label lblTimeStampCounterDec;
        private System.Windows.Forms.Label lblSignerInfo;
        private System.Windows.Forms.TextBox tbSignerInfo;
        private System.Windows.Forms.Label lblSignature;
        private System.Windows.Forms.TextBox tbSignature;
        private System.Windows.Forms.Panel plSegmentInfo;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
    }
}
