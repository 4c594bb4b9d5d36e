namespace BTool.Forms.Oad
{
    partial class ContiguousImageForm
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContiguousImageForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblStartAddressDec = new System.Windows.Forms.Label();
            this.tbStartAddress = new System.Windows.Forms.TextBox();
            this.lblStartAddress = new System.Windows.Forms.Label();
            this.plSegmentInfo = new System.Windows.Forms.Panel();
            this.lblImageLengthDec = new System.Windows.Forms.Label();
            this.tbImageLength = new System.Windows.Forms.TextBox();
            this.lblImageLengthAddr = new System.Windows.Forms.Label();
            this.gbSegmentData = new System.Windows.Forms.GroupBox();
            this.gbSegmentData.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCancel.Location = new System.Drawing.Point(257, 213);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(100, 28);
            this.btnCancel.TabIndex = 85;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOk
            // 
            this.btnOk.BackColor = System.Drawing.SystemColors.Control;
            this.btnOk.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOk.Location = new System.Drawing.Point(47, 213);
            this.btnOk.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(100, 28);
            this.btnOk.TabIndex = 84;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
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
            // lblStartAddress
            // 
            this.lblStartAddress.AutoSize = true;
            this.lblStartAddress.Location = new System.Drawing.Point(71, 124);
            this.lblStartAddress.Name = "lblStartAddress";
            this.lblStartAddress.Size = new System.Drawing.Size(90, 13);
            this.lblStartAddress.TabIndex = 81;
            this.lblStartAddress.Text = "Start Address:  0x";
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
            // lblImageLengthAddr
            // 
            this.lblImageLengthAddr.AutoSize = true;
            this.lblImageLengthAddr.Location = new System.Drawing.Point(69, 149);
            this.lblImageLengthAddr.Name = "lblImageLengthAddr";
            this.lblImageLengthAddr.Size = new System.Drawing.Size(92, 13);
            this.lblImageLengthAddr.TabIndex = 86;
            this.lblImageLengthAddr.Text = "Image Length:  0x";
            // 
            // gbSegmentData
            // 
            this.gbSegmentData.Controls.Add(this.plSegmentInfo);
            this.gbSegmentData.Controls.Add(this.lblImageLengthDec);
            this.gbSegmentData.Controls.Add(this.tbStartAddress);
            this.gbSegmentData.Controls.Add(this.tbImageLength);
            this.gbSegmentData.Controls.Add(this.lblStartAddress);
            this.gbSegmentData.Controls.Add(this.lblImageLengthAddr);
            this.gbSegmentData.Controls.Add(this.lblStartAddressDec);
            this.gbSegmentData.Location = new System.Drawing.Point(12, 12);
            this.gbSegmentData.Name = "gbSegmentData";
            this.gbSegmentData.Size = new System.Drawing.Size(380, 181);
            this.gbSegmentData.TabIndex = 89;
            this.gbSegmentData.TabStop = false;
            this.gbSegmentData.Text = "Segment Data";
            // 
            // ContiguousImageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(404, 262);
            this.Controls.Add(this.gbSegmentData);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ContiguousImageForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Contiguous Image";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ContiguousImageForm_FormClosing);
            this.Load += new System.EventHandler(this.ContiguousImageForm_Load);
            this.gbSegmentData.ResumeLayout(false);
            this.gbSegmentData.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel plSegmentInfo;
        private System.Windows.Forms.Label lblStartAddressDec;
        private System.Windows.Forms.TextBox tbStartAddress;
        private System.Windows.Forms.Label lblStartAddress;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblImageLengthDec;
        private System.Windows.Forms.TextBox tbImageLength;
        private System.Windows.Forms.Label lblImageLengthAddr;
        private System.Windows.Forms.GroupBox gbSegmentData;
    }
}
