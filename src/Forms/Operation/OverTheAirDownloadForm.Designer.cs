namespace BTool.Forms.Operation
{
    partial class OverTheAirDownloadForm
  {
    /// <summary>
    /// Required designer variable.

    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.

    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (this.oadDownload != null))
      {
        this.oadDownload.Dispose();
      }

      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.

    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OverTheAirDownloadForm));
      this.plOverTheAirDownload = new System.Windows.Forms.Panel();
      this.gbImageMetadataMCUBootSummary = new System.Windows.Forms.GroupBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label3 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.label1 = new System.Windows.Forms.Label();
      this.tbMCUBootVerRevision = new System.Windows.Forms.TextBox();
      this.tbMCUBootVerBuildNum = new System.Windows.Forms.TextBox();
      this.label5 = new System.Windows.Forms.Label();
      this.tbMCUBootVerMajor = new System.Windows.Forms.TextBox();
      this.tbMCUBootVerMinor = new System.Windows.Forms.TextBox();
      this.btnImageHeaderMCUBoot = new System.Windows.Forms.Button();
      this.lblWarningKeys = new System.Windows.Forms.Label();
      this.gbSendImage = new System.Windows.Forms.GroupBox();
      this.btnOadOptions = new System.Windows.Forms.Button();
      this.lblOadConnHandle = new System.Windows.Forms.Label();
      this.tbOadStatus = new System.Windows.Forms.TextBox();
      this.lblStatus = new System.Windows.Forms.Label();
      this.btnSendImage = new System.Windows.Forms.Button();
      this.tbOadConnHandle = new System.Windows.Forms.TextBox();
      this.gbImageFile = new System.Windows.Forms.GroupBox();
      this.btnWriteImageFile = new System.Windows.Forms.Button();
      this.btnReadImageFile = new System.Windows.Forms.Button();
      this.tbImageFile = new System.Windows.Forms.TextBox();
      this.gbImageMetadataSummary = new System.Windows.Forms.GroupBox();
      this.lblCrc = new System.Windows.Forms.Label();
      this.lblCrcStatusEnum = new System.Windows.Forms.Label();
      this.lblApplicationRelease = new System.Windows.Forms.Label();
      this.tbApplicationMinor = new System.Windows.Forms.TextBox();
      this.tbApplicationMajor = new System.Windows.Forms.TextBox();
      this.lblApplicationReleaseDec = new System.Windows.Forms.Label();
      this.lblStackRelease = new System.Windows.Forms.Label();
      this.tbStackMinor = new System.Windows.Forms.TextBox();
      this.tbStackMajor = new System.Windows.Forms.TextBox();
      this.lblStackReleaseDec = new System.Windows.Forms.Label();
      this.lblMetadataVersion = new System.Windows.Forms.Label();
      this.tbMetadataVersion = new System.Windows.Forms.TextBox();
      this.lblMetadataVersionDec = new System.Windows.Forms.Label();
      this.lblBimVersion = new System.Windows.Forms.Label();
      this.tbBimVersion = new System.Windows.Forms.TextBox();
      this.lblBimVersionDec = new System.Windows.Forms.Label();
      this.lblImageInfoCopyStatus = new System.Windows.Forms.Label();
      this.tbImageInfoCopyStatus = new System.Windows.Forms.TextBox();
      this.lblImageInfoCopyStatusEnum = new System.Windows.Forms.Label();
      this.lblImageInfoImageType = new System.Windows.Forms.Label();
      this.tbImageInfoImageType = new System.Windows.Forms.TextBox();
      this.lblImageInfoImageTypeEnum = new System.Windows.Forms.Label();
      this.lblWirelessTech = new System.Windows.Forms.Label();
      this.tbWirelessTech = new System.Windows.Forms.TextBox();
      this.lblWirelessTechBits = new System.Windows.Forms.Label();
      this.btnImageHdr = new System.Windows.Forms.Button();
      this.gbGeneral = new System.Windows.Forms.GroupBox();
      this.cbSecure = new System.Windows.Forms.CheckBox();
      this.cbExternalFlash = new System.Windows.Forms.CheckBox();
      this.lblImageSizeBytes = new System.Windows.Forms.Label();
      this.tbImageSizeBytes = new System.Windows.Forms.TextBox();
      this.lblImageSize = new System.Windows.Forms.Label();
      this.plOverTheAirDownload.SuspendLayout();
      this.gbImageMetadataMCUBootSummary.SuspendLayout();
      this.groupBox1.SuspendLayout();
      this.gbSendImage.SuspendLayout();
      this.gbImageFile.SuspendLayout();
      this.gbImageMetadataSummary.SuspendLayout();
      this.gbGeneral.SuspendLayout();
      this.SuspendLayout();
      // 
      // plOverTheAirDownload
      // 
      this.plOverTheAirDownload.AutoScroll = true;
      this.plOverTheAirDownload.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.plOverTheAirDownload.Controls.Add(this.gbImageMetadataMCUBootSummary);
      this.plOverTheAirDownload.Controls.Add(this.lblWarningKeys);
      this.plOverTheAirDownload.Controls.Add(this.gbSendImage);
      this.plOverTheAirDownload.Controls.Add(this.gbImageFile);
      this.plOverTheAirDownload.Controls.Add(this.gbImageMetadataSummary);
      this.plOverTheAirDownload.Controls.Add(this.gbGeneral);
      this.plOverTheAirDownload.Dock = System.Windows.Forms.DockStyle.Fill;
      this.plOverTheAirDownload.Location = new System.Drawing.Point(0, 0);
      this.plOverTheAirDownload.Margin = new System.Windows.Forms.Padding(4);
      this.plOverTheAirDownload.Name = "plOverTheAirDownload";
      this.plOverTheAirDownload.Size = new System.Drawing.Size(654, 861);
      this.plOverTheAirDownload.TabIndex = 1;
      this.plOverTheAirDownload.Paint += new System.Windows.Forms.PaintEventHandler(this.plOverTheAirDownload_Paint);
      // 
      // gbImageMetadataMCUBootSummary
      // 
      this.gbImageMetadataMCUBootSummary.Controls.Add(this.groupBox1);
      this.gbImageMetadataMCUBootSummary.Controls.Add(this.btnImageHeaderMCUBoot);
      this.gbImageMetadataMCUBootSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbImageMetadataMCUBootSummary.Location = new System.Drawing.Point(235, 4);
      this.gbImageMetadataMCUBootSummary.Margin = new System.Windows.Forms.Padding(4);
      this.gbImageMetadataMCUBootSummary.Name = "gbImageMetadataMCUBootSummary";
      this.gbImageMetadataMCUBootSummary.Padding = new System.Windows.Forms.Padding(4);
      this.gbImageMetadataMCUBootSummary.Size = new System.Drawing.Size(618, 332);
      this.gbImageMetadataMCUBootSummary.TabIndex = 83;
      this.gbImageMetadataMCUBootSummary.TabStop = false;
      this.gbImageMetadataMCUBootSummary.Text = "Image Metadata Summary (MCUBoot)";
      this.gbImageMetadataMCUBootSummary.Visible = false;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label5);
      this.groupBox1.Controls.Add(this.label3);
      this.groupBox1.Controls.Add(this.tbMCUBootVerMinor);
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.tbMCUBootVerMajor);
      this.groupBox1.Controls.Add(this.label1);
      this.groupBox1.Controls.Add(this.tbMCUBootVerBuildNum);
      this.groupBox1.Controls.Add(this.tbMCUBootVerRevision);
      this.groupBox1.Location = new System.Drawing.Point(21, 41);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(587, 181);
      this.groupBox1.TabIndex = 82;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "Version Info";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(109, 135);
      this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(138, 20);
      this.label3.TabIndex = 81;
      this.label3.Text = "Build Number: 0x";
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(148, 102);
      this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(100, 20);
      this.label2.TabIndex = 80;
      this.label2.Text = "Revision: 0x";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(170, 67);
      this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(78, 20);
      this.label1.TabIndex = 79;
      this.label1.Text = "Minor: 0x";
      // 
      // tbMCUBootVerRevision
      // 
      this.tbMCUBootVerRevision.Location = new System.Drawing.Point(261, 98);
      this.tbMCUBootVerRevision.Margin = new System.Windows.Forms.Padding(4);
      this.tbMCUBootVerRevision.MaxLength = 0;
      this.tbMCUBootVerRevision.Name = "tbMCUBootVerRevision";
      this.tbMCUBootVerRevision.ReadOnly = true;
      this.tbMCUBootVerRevision.Size = new System.Drawing.Size(58, 26);
      this.tbMCUBootVerRevision.TabIndex = 78;
      this.tbMCUBootVerRevision.TabStop = false;
      this.tbMCUBootVerRevision.Text = "DDDD";
      // 
      // tbMCUBootVerBuildNum
      // 
      this.tbMCUBootVerBuildNum.Location = new System.Drawing.Point(261, 133);
      this.tbMCUBootVerBuildNum.Margin = new System.Windows.Forms.Padding(4);
      this.tbMCUBootVerBuildNum.MaxLength = 0;
      this.tbMCUBootVerBuildNum.Name = "tbMCUBootVerBuildNum";
      this.tbMCUBootVerBuildNum.ReadOnly = true;
      this.tbMCUBootVerBuildNum.Size = new System.Drawing.Size(116, 26);
      this.tbMCUBootVerBuildNum.TabIndex = 77;
      this.tbMCUBootVerBuildNum.TabStop = false;
      this.tbMCUBootVerBuildNum.Text = "DDDDDDDD";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(170, 34);
      this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(78, 20);
      this.label5.TabIndex = 73;
      this.label5.Text = "Major: 0x";
      // 
      // tbMCUBootVerMajor
      // 
      this.tbMCUBootVerMajor.Location = new System.Drawing.Point(261, 30);
      this.tbMCUBootVerMajor.Margin = new System.Windows.Forms.Padding(4);
      this.tbMCUBootVerMajor.MaxLength = 0;
      this.tbMCUBootVerMajor.Name = "tbMCUBootVerMajor";
      this.tbMCUBootVerMajor.ReadOnly = true;
      this.tbMCUBootVerMajor.Size = new System.Drawing.Size(37, 26);
      this.tbMCUBootVerMajor.TabIndex = 76;
      this.tbMCUBootVerMajor.TabStop = false;
      this.tbMCUBootVerMajor.Text = "DD";
      // 
      // tbMCUBootVerMinor
      // 
      this.tbMCUBootVerMinor.Location = new System.Drawing.Point(261, 64);
      this.tbMCUBootVerMinor.Margin = new System.Windows.Forms.Padding(4);
      this.tbMCUBootVerMinor.MaxLength = 0;
      this.tbMCUBootVerMinor.Name = "tbMCUBootVerMinor";
      this.tbMCUBootVerMinor.ReadOnly = true;
      this.tbMCUBootVerMinor.Size = new System.Drawing.Size(37, 26);
      this.tbMCUBootVerMinor.TabIndex = 74;
      this.tbMCUBootVerMinor.TabStop = false;
      this.tbMCUBootVerMinor.Text = "DD";
      // 
      // btnImageHeaderMCUBoot
      // 
      this.btnImageHeaderMCUBoot.Location = new System.Drawing.Point(393, 285);
      this.btnImageHeaderMCUBoot.Margin = new System.Windows.Forms.Padding(4);
      this.btnImageHeaderMCUBoot.Name = "btnImageHeaderMCUBoot";
      this.btnImageHeaderMCUBoot.Size = new System.Drawing.Size(182, 34);
      this.btnImageHeaderMCUBoot.TabIndex = 0;
      this.btnImageHeaderMCUBoot.Text = "Image Header";
      this.btnImageHeaderMCUBoot.UseVisualStyleBackColor = true;
      this.btnImageHeaderMCUBoot.Click += new System.EventHandler(this.btnImageHeaderMCUBoot_Click);
      // 
      // lblWarningKeys
      // 
      this.lblWarningKeys.BackColor = System.Drawing.Color.Red;
      this.lblWarningKeys.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(177)));
      this.lblWarningKeys.ForeColor = System.Drawing.SystemColors.ButtonFace;
      this.lblWarningKeys.Location = new System.Drawing.Point(15, 771);
      this.lblWarningKeys.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblWarningKeys.Name = "lblWarningKeys";
      this.lblWarningKeys.Size = new System.Drawing.Size(618, 42);
      this.lblWarningKeys.TabIndex = 5;
      this.lblWarningKeys.Text = "Warning: using default private/public keys, please refer to the user manual";
      this.lblWarningKeys.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblWarningKeys.Visible = false;
      // 
      // gbSendImage
      // 
      this.gbSendImage.Controls.Add(this.btnOadOptions);
      this.gbSendImage.Controls.Add(this.lblOadConnHandle);
      this.gbSendImage.Controls.Add(this.tbOadStatus);
      this.gbSendImage.Controls.Add(this.lblStatus);
      this.gbSendImage.Controls.Add(this.btnSendImage);
      this.gbSendImage.Controls.Add(this.tbOadConnHandle);
      this.gbSendImage.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbSendImage.Location = new System.Drawing.Point(16, 645);
      this.gbSendImage.Margin = new System.Windows.Forms.Padding(4);
      this.gbSendImage.Name = "gbSendImage";
      this.gbSendImage.Padding = new System.Windows.Forms.Padding(4);
      this.gbSendImage.Size = new System.Drawing.Size(616, 122);
      this.gbSendImage.TabIndex = 4;
      this.gbSendImage.TabStop = false;
      this.gbSendImage.Text = "Send Image";
      // 
      // btnOadOptions
      // 
      this.btnOadOptions.Location = new System.Drawing.Point(316, 27);
      this.btnOadOptions.Margin = new System.Windows.Forms.Padding(4);
      this.btnOadOptions.Name = "btnOadOptions";
      this.btnOadOptions.Size = new System.Drawing.Size(105, 34);
      this.btnOadOptions.TabIndex = 1;
      this.btnOadOptions.Text = "Options";
      this.btnOadOptions.UseVisualStyleBackColor = true;
      this.btnOadOptions.Click += new System.EventHandler(this.btnOadOptions_Click);
      // 
      // lblOadConnHandle
      // 
      this.lblOadConnHandle.AutoSize = true;
      this.lblOadConnHandle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblOadConnHandle.Location = new System.Drawing.Point(22, 34);
      this.lblOadConnHandle.Name = "lblOadConnHandle";
      this.lblOadConnHandle.Size = new System.Drawing.Size(156, 20);
      this.lblOadConnHandle.TabIndex = 24;
      this.lblOadConnHandle.Text = "Connection Handle:";
      // 
      // tbOadStatus
      // 
      this.tbOadStatus.BackColor = System.Drawing.SystemColors.Control;
      this.tbOadStatus.Location = new System.Drawing.Point(93, 74);
      this.tbOadStatus.Margin = new System.Windows.Forms.Padding(4);
      this.tbOadStatus.Name = "tbOadStatus";
      this.tbOadStatus.ReadOnly = true;
      this.tbOadStatus.Size = new System.Drawing.Size(478, 26);
      this.tbOadStatus.TabIndex = 23;
      this.tbOadStatus.TabStop = false;
      this.tbOadStatus.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // lblStatus
      // 
      this.lblStatus.AutoSize = true;
      this.lblStatus.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblStatus.Location = new System.Drawing.Point(26, 75);
      this.lblStatus.Name = "lblStatus";
      this.lblStatus.Size = new System.Drawing.Size(62, 20);
      this.lblStatus.TabIndex = 22;
      this.lblStatus.Text = "Status:";
      // 
      // btnSendImage
      // 
      this.btnSendImage.Location = new System.Drawing.Point(468, 27);
      this.btnSendImage.Margin = new System.Windows.Forms.Padding(4);
      this.btnSendImage.Name = "btnSendImage";
      this.btnSendImage.Size = new System.Drawing.Size(105, 34);
      this.btnSendImage.TabIndex = 2;
      this.btnSendImage.Text = "Send";
      this.btnSendImage.UseVisualStyleBackColor = true;
      this.btnSendImage.Click += new System.EventHandler(this.btnSendImage_Click);
      // 
      // tbOadConnHandle
      // 
      this.tbOadConnHandle.Location = new System.Drawing.Point(183, 30);
      this.tbOadConnHandle.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
      this.tbOadConnHandle.MaxLength = 6;
      this.tbOadConnHandle.Name = "tbOadConnHandle";
      this.tbOadConnHandle.Size = new System.Drawing.Size(88, 26);
      this.tbOadConnHandle.TabIndex = 0;
      this.tbOadConnHandle.Text = "0x0000";
      this.tbOadConnHandle.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
      // 
      // gbImageFile
      // 
      this.gbImageFile.Controls.Add(this.btnWriteImageFile);
      this.gbImageFile.Controls.Add(this.btnReadImageFile);
      this.gbImageFile.Controls.Add(this.tbImageFile);
      this.gbImageFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbImageFile.Location = new System.Drawing.Point(18, 15);
      this.gbImageFile.Margin = new System.Windows.Forms.Padding(4);
      this.gbImageFile.Name = "gbImageFile";
      this.gbImageFile.Padding = new System.Windows.Forms.Padding(4);
      this.gbImageFile.Size = new System.Drawing.Size(618, 168);
      this.gbImageFile.TabIndex = 1;
      this.gbImageFile.TabStop = false;
      this.gbImageFile.Text = "Image File";
      // 
      // btnWriteImageFile
      // 
      this.btnWriteImageFile.Location = new System.Drawing.Point(369, 114);
      this.btnWriteImageFile.Margin = new System.Windows.Forms.Padding(4);
      this.btnWriteImageFile.Name = "btnWriteImageFile";
      this.btnWriteImageFile.Size = new System.Drawing.Size(182, 34);
      this.btnWriteImageFile.TabIndex = 2;
      this.btnWriteImageFile.Text = "Write Image File";
      this.btnWriteImageFile.UseVisualStyleBackColor = true;
      this.btnWriteImageFile.Click += new System.EventHandler(this.btnWriteImageFile_Click);
      // 
      // btnReadImageFile
      // 
      this.btnReadImageFile.Location = new System.Drawing.Point(68, 114);
      this.btnReadImageFile.Margin = new System.Windows.Forms.Padding(4);
      this.btnReadImageFile.Name = "btnReadImageFile";
      this.btnReadImageFile.Size = new System.Drawing.Size(182, 34);
      this.btnReadImageFile.TabIndex = 1;
      this.btnReadImageFile.Text = "Read Image File";
      this.btnReadImageFile.UseVisualStyleBackColor = true;
      this.btnReadImageFile.Click += new System.EventHandler(this.btnReadImageFile_Click);
      // 
      // tbImageFile
      // 
      this.tbImageFile.Location = new System.Drawing.Point(20, 28);
      this.tbImageFile.Margin = new System.Windows.Forms.Padding(4);
      this.tbImageFile.Multiline = true;
      this.tbImageFile.Name = "tbImageFile";
      this.tbImageFile.ReadOnly = true;
      this.tbImageFile.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.tbImageFile.Size = new System.Drawing.Size(574, 68);
      this.tbImageFile.TabIndex = 0;
      this.tbImageFile.TabStop = false;
      this.tbImageFile.Text = "Line 1\r\nLine 2\r\nLine 3";
      // 
      // gbImageMetadataSummary
      // 
      this.gbImageMetadataSummary.Controls.Add(this.lblCrc);
      this.gbImageMetadataSummary.Controls.Add(this.lblCrcStatusEnum);
      this.gbImageMetadataSummary.Controls.Add(this.lblApplicationRelease);
      this.gbImageMetadataSummary.Controls.Add(this.tbApplicationMinor);
      this.gbImageMetadataSummary.Controls.Add(this.tbApplicationMajor);
      this.gbImageMetadataSummary.Controls.Add(this.lblApplicationReleaseDec);
      this.gbImageMetadataSummary.Controls.Add(this.lblStackRelease);
      this.gbImageMetadataSummary.Controls.Add(this.tbStackMinor);
      this.gbImageMetadataSummary.Controls.Add(this.tbStackMajor);
      this.gbImageMetadataSummary.Controls.Add(this.lblStackReleaseDec);
      this.gbImageMetadataSummary.Controls.Add(this.lblMetadataVersion);
      this.gbImageMetadataSummary.Controls.Add(this.tbMetadataVersion);
      this.gbImageMetadataSummary.Controls.Add(this.lblMetadataVersionDec);
      this.gbImageMetadataSummary.Controls.Add(this.lblBimVersion);
      this.gbImageMetadataSummary.Controls.Add(this.tbBimVersion);
      this.gbImageMetadataSummary.Controls.Add(this.lblBimVersionDec);
      this.gbImageMetadataSummary.Controls.Add(this.lblImageInfoCopyStatus);
      this.gbImageMetadataSummary.Controls.Add(this.tbImageInfoCopyStatus);
      this.gbImageMetadataSummary.Controls.Add(this.lblImageInfoCopyStatusEnum);
      this.gbImageMetadataSummary.Controls.Add(this.lblImageInfoImageType);
      this.gbImageMetadataSummary.Controls.Add(this.tbImageInfoImageType);
      this.gbImageMetadataSummary.Controls.Add(this.lblImageInfoImageTypeEnum);
      this.gbImageMetadataSummary.Controls.Add(this.lblWirelessTech);
      this.gbImageMetadataSummary.Controls.Add(this.tbWirelessTech);
      this.gbImageMetadataSummary.Controls.Add(this.lblWirelessTechBits);
      this.gbImageMetadataSummary.Controls.Add(this.btnImageHdr);
      this.gbImageMetadataSummary.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbImageMetadataSummary.Location = new System.Drawing.Point(18, 304);
      this.gbImageMetadataSummary.Margin = new System.Windows.Forms.Padding(4);
      this.gbImageMetadataSummary.Name = "gbImageMetadataSummary";
      this.gbImageMetadataSummary.Padding = new System.Windows.Forms.Padding(4);
      this.gbImageMetadataSummary.Size = new System.Drawing.Size(618, 332);
      this.gbImageMetadataSummary.TabIndex = 3;
      this.gbImageMetadataSummary.TabStop = false;
      this.gbImageMetadataSummary.Text = "Image Metadata Summary (BIM)";
      this.gbImageMetadataSummary.Visible = false;
      // 
      // lblCrc
      // 
      this.lblCrc.AutoSize = true;
      this.lblCrc.Location = new System.Drawing.Point(194, 292);
      this.lblCrc.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblCrc.Name = "lblCrc";
      this.lblCrc.Size = new System.Drawing.Size(55, 20);
      this.lblCrc.TabIndex = 81;
      this.lblCrc.Text = "CRC: ";
      // 
      // lblCrcStatusEnum
      // 
      this.lblCrcStatusEnum.AutoSize = true;
      this.lblCrcStatusEnum.Location = new System.Drawing.Point(261, 292);
      this.lblCrcStatusEnum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblCrcStatusEnum.Name = "lblCrcStatusEnum";
      this.lblCrcStatusEnum.Size = new System.Drawing.Size(57, 20);
      this.lblCrcStatusEnum.TabIndex = 82;
      this.lblCrcStatusEnum.Text = "Status";
      // 
      // lblApplicationRelease
      // 
      this.lblApplicationRelease.AutoSize = true;
      this.lblApplicationRelease.Location = new System.Drawing.Point(64, 74);
      this.lblApplicationRelease.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblApplicationRelease.Name = "lblApplicationRelease";
      this.lblApplicationRelease.Size = new System.Drawing.Size(189, 20);
      this.lblApplicationRelease.TabIndex = 77;
      this.lblApplicationRelease.Text = "Application Release:  0x";
      // 
      // tbApplicationMinor
      // 
      this.tbApplicationMinor.Location = new System.Drawing.Point(261, 68);
      this.tbApplicationMinor.Margin = new System.Windows.Forms.Padding(4);
      this.tbApplicationMinor.MaxLength = 2;
      this.tbApplicationMinor.Name = "tbApplicationMinor";
      this.tbApplicationMinor.ReadOnly = true;
      this.tbApplicationMinor.Size = new System.Drawing.Size(37, 26);
      this.tbApplicationMinor.TabIndex = 80;
      this.tbApplicationMinor.TabStop = false;
      this.tbApplicationMinor.Text = "DD";
      // 
      // tbApplicationMajor
      // 
      this.tbApplicationMajor.Location = new System.Drawing.Point(310, 68);
      this.tbApplicationMajor.Margin = new System.Windows.Forms.Padding(4);
      this.tbApplicationMajor.MaxLength = 2;
      this.tbApplicationMajor.Name = "tbApplicationMajor";
      this.tbApplicationMajor.ReadOnly = true;
      this.tbApplicationMajor.Size = new System.Drawing.Size(37, 26);
      this.tbApplicationMajor.TabIndex = 78;
      this.tbApplicationMajor.TabStop = false;
      this.tbApplicationMajor.Text = "DD";
      // 
      // lblApplicationReleaseDec
      // 
      this.lblApplicationReleaseDec.AutoSize = true;
      this.lblApplicationReleaseDec.Location = new System.Drawing.Point(358, 72);
      this.lblApplicationReleaseDec.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblApplicationReleaseDec.Name = "lblApplicationReleaseDec";
      this.lblApplicationReleaseDec.Size = new System.Drawing.Size(71, 20);
      this.lblApplicationReleaseDec.TabIndex = 79;
      this.lblApplicationReleaseDec.Text = "Decimal";
      // 
      // lblStackRelease
      // 
      this.lblStackRelease.AutoSize = true;
      this.lblStackRelease.Location = new System.Drawing.Point(100, 36);
      this.lblStackRelease.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblStackRelease.Name = "lblStackRelease";
      this.lblStackRelease.Size = new System.Drawing.Size(149, 20);
      this.lblStackRelease.TabIndex = 73;
      this.lblStackRelease.Text = "Stack Release:  0x";
      // 
      // tbStackMinor
      // 
      this.tbStackMinor.Location = new System.Drawing.Point(261, 30);
      this.tbStackMinor.Margin = new System.Windows.Forms.Padding(4);
      this.tbStackMinor.MaxLength = 2;
      this.tbStackMinor.Name = "tbStackMinor";
      this.tbStackMinor.ReadOnly = true;
      this.tbStackMinor.Size = new System.Drawing.Size(37, 26);
      this.tbStackMinor.TabIndex = 76;
      this.tbStackMinor.TabStop = false;
      this.tbStackMinor.Text = "DD";
      // 
      // tbStackMajor
      // 
      this.tbStackMajor.Location = new System.Drawing.Point(309, 30);
      this.tbStackMajor.Margin = new System.Windows.Forms.Padding(4);
      this.tbStackMajor.MaxLength = 2;
      this.tbStackMajor.Name = "tbStackMajor";
      this.tbStackMajor.ReadOnly = true;
      this.tbStackMajor.Size = new System.Drawing.Size(37, 26);
      this.tbStackMajor.TabIndex = 74;
      this.tbStackMajor.TabStop = false;
      this.tbStackMajor.Text = "DD";
      // 
      // lblStackReleaseDec
      // 
      this.lblStackReleaseDec.AutoSize = true;
      this.lblStackReleaseDec.Location = new System.Drawing.Point(357, 36);
      this.lblStackReleaseDec.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblStackReleaseDec.Name = "lblStackReleaseDec";
      this.lblStackReleaseDec.Size = new System.Drawing.Size(71, 20);
      this.lblStackReleaseDec.TabIndex = 75;
      this.lblStackReleaseDec.Text = "Decimal";
      // 
      // lblMetadataVersion
      // 
      this.lblMetadataVersion.AutoSize = true;
      this.lblMetadataVersion.Location = new System.Drawing.Point(81, 260);
      this.lblMetadataVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblMetadataVersion.Name = "lblMetadataVersion";
      this.lblMetadataVersion.Size = new System.Drawing.Size(172, 20);
      this.lblMetadataVersion.TabIndex = 70;
      this.lblMetadataVersion.Text = "Metadata Version:  0x";
      // 
      // tbMetadataVersion
      // 
      this.tbMetadataVersion.Location = new System.Drawing.Point(262, 255);
      this.tbMetadataVersion.Margin = new System.Windows.Forms.Padding(4);
      this.tbMetadataVersion.MaxLength = 2;
      this.tbMetadataVersion.Name = "tbMetadataVersion";
      this.tbMetadataVersion.ReadOnly = true;
      this.tbMetadataVersion.Size = new System.Drawing.Size(37, 26);
      this.tbMetadataVersion.TabIndex = 71;
      this.tbMetadataVersion.TabStop = false;
      this.tbMetadataVersion.Text = "DD";
      // 
      // lblMetadataVersionDec
      // 
      this.lblMetadataVersionDec.AutoSize = true;
      this.lblMetadataVersionDec.Location = new System.Drawing.Point(310, 260);
      this.lblMetadataVersionDec.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblMetadataVersionDec.Name = "lblMetadataVersionDec";
      this.lblMetadataVersionDec.Size = new System.Drawing.Size(71, 20);
      this.lblMetadataVersionDec.TabIndex = 72;
      this.lblMetadataVersionDec.Text = "Decimal";
      // 
      // lblBimVersion
      // 
      this.lblBimVersion.AutoSize = true;
      this.lblBimVersion.Location = new System.Drawing.Point(120, 222);
      this.lblBimVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblBimVersion.Name = "lblBimVersion";
      this.lblBimVersion.Size = new System.Drawing.Size(133, 20);
      this.lblBimVersion.TabIndex = 67;
      this.lblBimVersion.Text = "BIM Version:  0x";
      // 
      // tbBimVersion
      // 
      this.tbBimVersion.Location = new System.Drawing.Point(261, 218);
      this.tbBimVersion.Margin = new System.Windows.Forms.Padding(4);
      this.tbBimVersion.MaxLength = 2;
      this.tbBimVersion.Name = "tbBimVersion";
      this.tbBimVersion.ReadOnly = true;
      this.tbBimVersion.Size = new System.Drawing.Size(37, 26);
      this.tbBimVersion.TabIndex = 68;
      this.tbBimVersion.TabStop = false;
      this.tbBimVersion.Text = "DD";
      // 
      // lblBimVersionDec
      // 
      this.lblBimVersionDec.AutoSize = true;
      this.lblBimVersionDec.Location = new System.Drawing.Point(309, 222);
      this.lblBimVersionDec.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblBimVersionDec.Name = "lblBimVersionDec";
      this.lblBimVersionDec.Size = new System.Drawing.Size(71, 20);
      this.lblBimVersionDec.TabIndex = 69;
      this.lblBimVersionDec.Text = "Decimal";
      // 
      // lblImageInfoCopyStatus
      // 
      this.lblImageInfoCopyStatus.AutoSize = true;
      this.lblImageInfoCopyStatus.Location = new System.Drawing.Point(124, 186);
      this.lblImageInfoCopyStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageInfoCopyStatus.Name = "lblImageInfoCopyStatus";
      this.lblImageInfoCopyStatus.Size = new System.Drawing.Size(127, 20);
      this.lblImageInfoCopyStatus.TabIndex = 64;
      this.lblImageInfoCopyStatus.Text = "CopyStatus:  0x";
      // 
      // tbImageInfoCopyStatus
      // 
      this.tbImageInfoCopyStatus.Location = new System.Drawing.Point(261, 180);
      this.tbImageInfoCopyStatus.Margin = new System.Windows.Forms.Padding(4);
      this.tbImageInfoCopyStatus.MaxLength = 2;
      this.tbImageInfoCopyStatus.Name = "tbImageInfoCopyStatus";
      this.tbImageInfoCopyStatus.ReadOnly = true;
      this.tbImageInfoCopyStatus.Size = new System.Drawing.Size(37, 26);
      this.tbImageInfoCopyStatus.TabIndex = 65;
      this.tbImageInfoCopyStatus.TabStop = false;
      this.tbImageInfoCopyStatus.Text = "DD";
      // 
      // lblImageInfoCopyStatusEnum
      // 
      this.lblImageInfoCopyStatusEnum.AutoSize = true;
      this.lblImageInfoCopyStatusEnum.Location = new System.Drawing.Point(309, 184);
      this.lblImageInfoCopyStatusEnum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageInfoCopyStatusEnum.Name = "lblImageInfoCopyStatusEnum";
      this.lblImageInfoCopyStatusEnum.Size = new System.Drawing.Size(57, 20);
      this.lblImageInfoCopyStatusEnum.TabIndex = 66;
      this.lblImageInfoCopyStatusEnum.Text = "Status";
      // 
      // lblImageInfoImageType
      // 
      this.lblImageInfoImageType.AutoSize = true;
      this.lblImageInfoImageType.Location = new System.Drawing.Point(122, 147);
      this.lblImageInfoImageType.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageInfoImageType.Name = "lblImageInfoImageType";
      this.lblImageInfoImageType.Size = new System.Drawing.Size(127, 20);
      this.lblImageInfoImageType.TabIndex = 61;
      this.lblImageInfoImageType.Text = "Image Type:  0x";
      // 
      // tbImageInfoImageType
      // 
      this.tbImageInfoImageType.Location = new System.Drawing.Point(261, 142);
      this.tbImageInfoImageType.Margin = new System.Windows.Forms.Padding(4);
      this.tbImageInfoImageType.MaxLength = 2;
      this.tbImageInfoImageType.Name = "tbImageInfoImageType";
      this.tbImageInfoImageType.ReadOnly = true;
      this.tbImageInfoImageType.Size = new System.Drawing.Size(37, 26);
      this.tbImageInfoImageType.TabIndex = 62;
      this.tbImageInfoImageType.TabStop = false;
      this.tbImageInfoImageType.Text = "DD";
      // 
      // lblImageInfoImageTypeEnum
      // 
      this.lblImageInfoImageTypeEnum.AutoSize = true;
      this.lblImageInfoImageTypeEnum.Location = new System.Drawing.Point(309, 148);
      this.lblImageInfoImageTypeEnum.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageInfoImageTypeEnum.Name = "lblImageInfoImageTypeEnum";
      this.lblImageInfoImageTypeEnum.Size = new System.Drawing.Size(36, 20);
      this.lblImageInfoImageTypeEnum.TabIndex = 63;
      this.lblImageInfoImageTypeEnum.Text = "Info";
      // 
      // lblWirelessTech
      // 
      this.lblWirelessTech.AutoSize = true;
      this.lblWirelessTech.Location = new System.Drawing.Point(57, 110);
      this.lblWirelessTech.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblWirelessTech.Name = "lblWirelessTech";
      this.lblWirelessTech.Size = new System.Drawing.Size(197, 20);
      this.lblWirelessTech.TabIndex = 58;
      this.lblWirelessTech.Text = "Wireless Technology:  0x";
      // 
      // tbWirelessTech
      // 
      this.tbWirelessTech.Location = new System.Drawing.Point(261, 105);
      this.tbWirelessTech.Margin = new System.Windows.Forms.Padding(4);
      this.tbWirelessTech.MaxLength = 4;
      this.tbWirelessTech.Name = "tbWirelessTech";
      this.tbWirelessTech.ReadOnly = true;
      this.tbWirelessTech.Size = new System.Drawing.Size(58, 26);
      this.tbWirelessTech.TabIndex = 59;
      this.tbWirelessTech.TabStop = false;
      this.tbWirelessTech.Text = "DDDD";
      // 
      // lblWirelessTechBits
      // 
      this.lblWirelessTechBits.AutoEllipsis = true;
      this.lblWirelessTechBits.Location = new System.Drawing.Point(330, 110);
      this.lblWirelessTechBits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblWirelessTechBits.Name = "lblWirelessTechBits";
      this.lblWirelessTechBits.Size = new System.Drawing.Size(244, 20);
      this.lblWirelessTechBits.TabIndex = 60;
      this.lblWirelessTechBits.Text = "Bits";
      // 
      // btnImageHdr
      // 
      this.btnImageHdr.Location = new System.Drawing.Point(393, 285);
      this.btnImageHdr.Margin = new System.Windows.Forms.Padding(4);
      this.btnImageHdr.Name = "btnImageHdr";
      this.btnImageHdr.Size = new System.Drawing.Size(182, 34);
      this.btnImageHdr.TabIndex = 0;
      this.btnImageHdr.Text = "Image Header";
      this.btnImageHdr.UseVisualStyleBackColor = true;
      this.btnImageHdr.Click += new System.EventHandler(this.btnImageHdr_Click);
      // 
      // gbGeneral
      // 
      this.gbGeneral.Controls.Add(this.cbSecure);
      this.gbGeneral.Controls.Add(this.cbExternalFlash);
      this.gbGeneral.Controls.Add(this.lblImageSizeBytes);
      this.gbGeneral.Controls.Add(this.tbImageSizeBytes);
      this.gbGeneral.Controls.Add(this.lblImageSize);
      this.gbGeneral.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.gbGeneral.Location = new System.Drawing.Point(18, 192);
      this.gbGeneral.Margin = new System.Windows.Forms.Padding(4);
      this.gbGeneral.Name = "gbGeneral";
      this.gbGeneral.Padding = new System.Windows.Forms.Padding(4);
      this.gbGeneral.Size = new System.Drawing.Size(618, 104);
      this.gbGeneral.TabIndex = 2;
      this.gbGeneral.TabStop = false;
      this.gbGeneral.Text = "General";
      // 
      // cbSecure
      // 
      this.cbSecure.AutoCheck = false;
      this.cbSecure.AutoSize = true;
      this.cbSecure.Location = new System.Drawing.Point(159, 26);
      this.cbSecure.Margin = new System.Windows.Forms.Padding(4);
      this.cbSecure.Name = "cbSecure";
      this.cbSecure.Size = new System.Drawing.Size(88, 24);
      this.cbSecure.TabIndex = 7;
      this.cbSecure.Text = "Secure";
      this.cbSecure.UseVisualStyleBackColor = true;
      // 
      // cbExternalFlash
      // 
      this.cbExternalFlash.AutoSize = true;
      this.cbExternalFlash.Location = new System.Drawing.Point(291, 26);
      this.cbExternalFlash.Margin = new System.Windows.Forms.Padding(4);
      this.cbExternalFlash.Name = "cbExternalFlash";
      this.cbExternalFlash.Size = new System.Drawing.Size(208, 24);
      this.cbExternalFlash.TabIndex = 1;
      this.cbExternalFlash.Text = "OAD To External Flash";
      this.cbExternalFlash.UseVisualStyleBackColor = true;
      // 
      // lblImageSizeBytes
      // 
      this.lblImageSizeBytes.AutoSize = true;
      this.lblImageSizeBytes.Location = new System.Drawing.Point(414, 64);
      this.lblImageSizeBytes.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageSizeBytes.Name = "lblImageSizeBytes";
      this.lblImageSizeBytes.Size = new System.Drawing.Size(49, 20);
      this.lblImageSizeBytes.TabIndex = 6;
      this.lblImageSizeBytes.Text = "bytes";
      // 
      // tbImageSizeBytes
      // 
      this.tbImageSizeBytes.Location = new System.Drawing.Point(291, 60);
      this.tbImageSizeBytes.Margin = new System.Windows.Forms.Padding(4);
      this.tbImageSizeBytes.Name = "tbImageSizeBytes";
      this.tbImageSizeBytes.ReadOnly = true;
      this.tbImageSizeBytes.Size = new System.Drawing.Size(108, 26);
      this.tbImageSizeBytes.TabIndex = 2;
      this.tbImageSizeBytes.TabStop = false;
      this.tbImageSizeBytes.Text = "DDDDDDDD";
      // 
      // lblImageSize
      // 
      this.lblImageSize.AutoSize = true;
      this.lblImageSize.Location = new System.Drawing.Point(158, 64);
      this.lblImageSize.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
      this.lblImageSize.Name = "lblImageSize";
      this.lblImageSize.Size = new System.Drawing.Size(124, 20);
      this.lblImageSize.TabIndex = 3;
      this.lblImageSize.Text = "Image Size:  0x";
      // 
      // OverTheAirDownloadForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(144F, 144F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
      this.AutoScroll = true;
      this.ClientSize = new System.Drawing.Size(654, 861);
      this.Controls.Add(this.plOverTheAirDownload);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Margin = new System.Windows.Forms.Padding(4);
      this.Name = moduleName;
      this.ShowInTaskbar = false;
      this.Text = "Over The Air Download";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OverTheAirDownloadForm_FormClosing);
      this.Load += new System.EventHandler(this.OverTheAirDownloadForm_Load);
      this.Shown += new System.EventHandler(this.OverTheAirDownloadForm_Shown);
      this.plOverTheAirDownload.ResumeLayout(false);
      this.gbImageMetadataMCUBootSummary.ResumeLayout(false);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.gbSendImage.ResumeLayout(false);
      this.gbSendImage.PerformLayout();
      this.gbImageFile.ResumeLayout(false);
      this.gbImageFile.PerformLayout();
      this.gbImageMetadataSummary.ResumeLayout(false);
      this.gbImageMetadataSummary.PerformLayout();
      this.gbGeneral.ResumeLayout(false);
      this.gbGeneral.PerformLayout();
      this.ResumeLayout(false);

    }

    #endregion

    private System.Windows.Forms.Panel plOverTheAirDownload;
    private System.Windows.Forms.GroupBox gbImageFile;
    private System.Windows.Forms.Button btnWriteImageFile;
    private System.Windows.Forms.Button btnReadImageFile;
    private System.Windows.Forms.TextBox tbImageFile;
    private System.Windows.Forms.GroupBox gbGeneral;
    private System.Windows.Forms.CheckBox cbExternalFlash;
    private System.Windows.Forms.Label lblImageSizeBytes;
    private System.Windows.Forms.TextBox tbImageSizeBytes;
    private System.Windows.Forms.Label lblImageSize;
    private System.Windows.Forms.GroupBox gbImageMetadataSummary;
    private System.Windows.Forms.Label lblCrc;
    private System.Windows.Forms.Label lblCrcStatusEnum;
    private System.Windows.Forms.Label lblApplicationRelease;
    private System.Windows.Forms.TextBox tbApplicationMinor;
    private System.Windows.Forms.TextBox tbApplicationMajor;
    private System.Windows.Forms.Label lblApplicationReleaseDec;
    private System.Windows.Forms.Label lblStackRelease;
    private System.Windows.Forms.TextBox tbStackMinor;
    private System.Windows.Forms.TextBox tbStackMajor;
    private System.Windows.Forms.Label lblStackReleaseDec;
    private System.Windows.Forms.Label lblMetadataVersion;
    private System.Windows.Forms.TextBox tbMetadataVersion;
    private System.Windows.Forms.Label lblMetadataVersionDec;
    private System.Windows.Forms.Label lblBimVersion;
    private System.Windows.Forms.TextBox tbBimVersion;
    private System.Windows.Forms.Label lblBimVersionDec;
    private System.Windows.Forms.Label lblImageInfoCopyStatus;
    private System.Windows.Forms.TextBox tbImageInfoCopyStatus;
    private System.Windows.Forms.Label lblImageInfoCopyStatusEnum;
    private System.Windows.Forms.Label lblImageInfoImageType;
    private System.Windows.Forms.TextBox tbImageInfoImageType;
    private System.Windows.Forms.Label lblImageInfoImageTypeEnum;
    private System.Windows.Forms.Label lblWirelessTech;
    private System.Windows.Forms.TextBox tbWirelessTech;
    private System.Windows.Forms.Label lblWirelessTechBits;
    private System.Windows.Forms.Button btnImageHdr;
    private System.Windows.Forms.GroupBox gbSendImage;
    private System.Windows.Forms.Button btnOadOptions;
    private System.Windows.Forms.TextBox tbOadStatus;
    private System.Windows.Forms.Label lblStatus;
    private System.Windows.Forms.Button btnSendImage;
    private System.Windows.Forms.TextBox tbOadConnHandle;
    private System.Windows.Forms.Label lblOadConnHandle;
    private System.Windows.Forms.CheckBox cbSecure;
    private System.Windows.Forms.Label lblWarningKeys;
        private System.Windows.Forms.GroupBox gbImageMetadataMCUBootSummary;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox tbMCUBootVerMajor;
        private System.Windows.Forms.TextBox tbMCUBootVerMinor;
        private System.Windows.Forms.Button btnImageHeaderMCUBoot;
        private System.Windows.Forms.TextBox tbMCUBootVerRevision;
        private System.Windows.Forms.TextBox tbMCUBootVerBuildNum;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
    private System.Windows.Forms.GroupBox groupBox1;
  }
}
