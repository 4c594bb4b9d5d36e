/*
 * Loads a firmware image file, detects whether it is a BIM or an MCUBoot image, shows its header
 * metadata, lets the user edit the header or write the image back out, and sends it over the air
 * to a connected peer through an OadDownload. Load builds the helper objects and clears the file
 * box, so Shown can reload the last file named in the settings; both that path and the Read button
 * pick the matching metadata panel and then call DisplayImageData. Sending parses the hex
 * connection handle, may swap the link's connection parameters, rebuilds the image's oadImage
 * bytes and starts the download; the same button then cancels it. OadDownload reports back through
 * OadDownloadStatus and OadDownloadComplete, which move onto the UI thread, and the oadRunning
 * flag ties the send handler and both callbacks together.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using GaldaRo;

using BTool.Oad;

namespace BTool.Forms.Operation
{
  public partial class OverTheAirDownloadForm : Form
  {
    public const string moduleName = "OverTheAirDownloadForm";
    /// <summary>
    /// Signature OadDownload uses to push progress text; logMsg decides whether the text also goes
    /// to the device form's message log.
    /// </summary>
    public delegate void OadDownloadStatusDelegate(SharedAppObjs.MsgType msgType, string statusMsg, bool logMsg);
    public DeviceForm.DisplayMsgDelegate DisplayMsgCallback;
    /// <summary>
    /// Signature OadDownload uses to report the end of a download, successful or not.
    /// </summary>
    public delegate void OadDownloadCompleteDelegate(bool success);
    public FormMain.ShowProgressDelegate ShowProgressCallback;
    public delegate void OadUserInputDelegate(bool enabled);
    /// <summary>
    /// Optional listener told whenever this form turns its controls on or off around a download;
    /// left null, it is simply skipped.
    /// </summary>
    public OadUserInputDelegate OadUserInputCallback;
    
    //=========================================================================================
    // Local Declarations
    //=========================================================================================      
    MsgBox msgBox = new MsgBox();
    private DisplayUtils displayUtils = new DisplayUtils();
    private DeviceForm devForm;
    private ImageFile imageFile;         
    /// <summary>
    /// The image currently loaded, either a BIM Image or an ImageMCUBoot; the code branches on its
    /// Type before every cast, and the header editors may replace it with an edited copy.
    /// </summary>
    private IImage image;
    private OadUtils oadUtils;
    /// <summary>
    /// Created anew for each send; kept in a field so Dispose and the completion handler can reach
    /// it after Start returns.
    /// </summary>
    public OadDownload oadDownload;
    /// <summary>
    /// True from just before Start until OadDownloadComplete runs; it turns the Send button into
    /// Cancel and makes late status messages be dropped.
    /// </summary>
    private bool oadRunning = false;
    /// <summary>
    /// Last handle parsed from the text box; RestoreConnectionParameters uses it after the
    /// download, so it must not change while one is running.
    /// </summary>
    private UInt16 oadConnHandle = 0;      
    /// <summary>
    /// Holds the link's connection parameters as they were before a download replaced them, so they
    /// can be put back afterwards.
    /// </summary>
    private OadUtils.ConnectParameters connectParameters = new OadUtils.ConnectParameters();
    private ImageHdrUtils imageHdrUtils;
    
    private OverTheAirDownloadForm()
    { 
    }

    public OverTheAirDownloadForm(DeviceForm deviceForm)
    {
      // Controls must exist before anything else touches them; devForm is only stored here and
      // used from Load onwards.
      InitializeComponent();
      devForm = deviceForm;
    }

    /// <summary>
    /// Load runs before Shown, so the helpers LoadValues creates exist when Shown reads the saved
    /// file.
    /// </summary>
    private void OverTheAirDownloadForm_Load(object sender, EventArgs e)
    {
      LoadToolTips();
      LoadValues();
    }

    private void OverTheAirDownloadForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // Only the external-flash choice goes back to the settings; the file name and folder are
      // stored when a file is read or written.
      SaveValues();
    }

    //  Once all initialization of the form has been completed to the point where the form is about to appear on the
    //  display, code can be entered that may operate independently of anything else in the application and then be 
    //  updated to the form later at the time the form is actually displayed
    private void OverTheAirDownloadForm_Shown(object sender, EventArgs e)
    {
      // LoadValues has just cleared this box, so on a normal first show the saved file is always
      // reloaded.
      if (tbImageFile.Text == string.Empty)
      {
        tbImageFile.Text = Properties.Settings.Default.Oad_FileName;

        if (!string.IsNullOrEmpty(tbImageFile.Text))
        {
          // Stays false for any image type other than BIM or MCUBoot, which then clears the saved
          // file name below.
          bool readStatus = false;

          // A file that is gone, or AutoDetect returning null because the format was not
          // recognised, blanks the name and size and turns the file-dependent controls off.
          image = File.Exists(tbImageFile.Text) ? imageFile.AutoDetect(tbImageFile.Text) : null;
          // AutoDetect is not called for a missing file, so a stale setting never reaches the
          // reader.
          if (image == null) 
          {
            tbImageFile.Text = tbImageSizeBytes.Text = "";
            FileUserInput();
            return;
          }
          
          // Both branches read the whole file into the detected image object with the same call;
          // they differ only in which summary panel is shown.
          if(image.Type == ImageType.BIM)
          {
              readStatus = imageFile.Read(tbImageFile.Text, ref image);    
              
              gbImageMetadataMCUBootSummary.Hide();
              gbImageMetadataSummary.Show();               
          }
          else if(image.Type == ImageType.MCUBOOT)
          {
              readStatus = imageFile.Read(tbImageFile.Text, ref image);  
              
              gbImageMetadataSummary.Hide();
              gbImageMetadataMCUBootSummary.Hide();
              gbImageMetadataMCUBootSummary.Location = gbImageMetadataSummary.Location; // Set metadata locations to same, to prevent move between the image types
              gbImageMetadataMCUBootSummary.Show(); 
          }
          else
          {
              readStatus = false;
          }
          
          // A failed read forgets the saved name as well, so the next start does not try the same
          // file again.
          if (readStatus == false) { tbImageFile.Text = Properties.Settings.Default.Oad_FileName = string.Empty; }

          // Runs even when the read failed; the size shows 0 because the file box is now empty,
          // while the header fields come from whatever the image object holds.
          DisplayImageData();          
        }

        // Enables or disables the file-dependent controls from whether a file name survived the
        // steps above.
        FileUserInput();
      }
    }

    //=========================================================================================
    // Load
    //=========================================================================================    
    private void LoadToolTips()
    {
      // A new ToolTip is made on each Load; ShowAlways lets the tips appear even when this form is
      // not the active window.
      ToolTip toolTip = new ToolTip();
      toolTip.ShowAlways = true;
      toolTip.SetToolTip(tbImageFile, "The Current Image File In Use");
      toolTip.SetToolTip(btnReadImageFile, "Read An Image File From Storage To Send Or Modify");
      toolTip.SetToolTip(btnWriteImageFile, "Write Image File To Storage");
      toolTip.SetToolTip(cbExternalFlash, "External Flash Is Being Used For OAD");
      toolTip.SetToolTip(tbImageSizeBytes, "Total Image Size In Bytes");
      toolTip.SetToolTip(tbStackMinor, "Version Information Stack Release Minor");
      toolTip.SetToolTip(tbStackMajor, "Version Information Stack Release Major");
      toolTip.SetToolTip(tbApplicationMinor, "Version Information Application Release Minor");
      toolTip.SetToolTip(tbApplicationMajor, "Version Information Application Release Major");
      toolTip.SetToolTip(tbWirelessTech, "Supported Wireless Technology");
      toolTip.SetToolTip(tbImageInfoImageType, "Image Info Image Type");
      toolTip.SetToolTip(tbImageInfoCopyStatus, "Image Info Copy Status");
      toolTip.SetToolTip(tbBimVersion, "BIM Version");
      toolTip.SetToolTip(tbMetadataVersion, "Metadata Version");      
      toolTip.SetToolTip(tbOadConnHandle, "Connaection Handle To Send OAD Image");                  
      toolTip.SetToolTip(btnOadOptions, "OAD Options Used While Sending The Image Over The Air");              
      toolTip.SetToolTip(btnSendImage, "Send The Image Over The Air");
      toolTip.SetToolTip(tbOadStatus, "The Status Of The Over The Air Operation");
      
      // These two tips state the detection rule AutoDetect applies, so the user can see why one
      // panel or the other is shown.
      toolTip.SetToolTip(gbImageMetadataSummary, "Image detected as BIM. (Bytes 0-3 do not contain the MCUBoot magic number)");
      toolTip.SetToolTip(gbImageMetadataMCUBootSummary, "Image detected as MCUBoot. (Bytes 0-3 contain the MCUBoot magic number)");
    }

    public void LoadValues()
    {
      // The helpers all need the device form, which is why they are built here rather than in the
      // constructor.
      imageHdrUtils = new ImageHdrUtils(devForm);
      imageFile = new ImageFile(devForm);
      oadUtils = new OadUtils(devForm);

      // Clearing the box disables the file-dependent controls now and lets Shown load the saved
      // file.
      tbImageFile.Text = string.Empty;
      FileUserInput();

      //  Update settings to the form to be displayed the next time the form is shown
      cbExternalFlash.Checked = Properties.Settings.Default.Oad_UseExternalFlash;
    }
    
    public void SaveValues()
    {
      Properties.Settings.Default.Oad_UseExternalFlash = cbExternalFlash.Checked;
    }
        
    /// <summary>
    /// Lets the owning device form push a handle in its text form, for example "0x0001", which
    /// btnSendImage_Click later parses as hex.
    /// </summary>
    public void UpdateConnHandles(string newConnHandle)
    {
        tbOadConnHandle.Text = newConnHandle;        
    }

    //=========================================================================================
    // Form Functions
    //=========================================================================================
    //---------------------------------------------------------------------------------
    private void ShowProgress(bool enable)
    {
      // Progress display is optional; nothing happens when no callback has been set.
      if (ShowProgressCallback != null) { ShowProgressCallback.Invoke(enable); }
    }

    //---------------------------------------------------------------------------------
    public void UserInputControl()
    {
    }
    
    //=========================================================================================
    // Display Functions
    //=========================================================================================        
    private void DisplayImageData()
    {
      // Size stays 0 when no file name is shown; for example a length of 6700 becomes "00001A2C",
      // which follows the "0x" label.
      uint imageSize = 0;
      if (!string.IsNullOrEmpty(tbImageFile.Text))
      {
        imageSize = image.length;

      }
      tbImageSizeBytes.Text = imageSize.ToString("X8");
      
      ImageHdr.SecurityInfo secInfo = new ImageHdr.SecurityInfo();
      // Cleared first so an MCUBoot image, or a BIM image without security info, never keeps the
      // tick from an earlier file.
      this.cbSecure.Checked = false;

      if(image.Type == ImageType.BIM)
      {
          // The box is ticked only when the search succeeds and yields a non-null record; the
          // checkbox has AutoCheck off, so only this code sets it.
          if(imageHdrUtils.FindSecurityInfo((Image)image, ref secInfo) && secInfo != null) { this.cbSecure.Checked = true; }
          DisplayMetadata((Image)image);
      }
      else if(image.Type == ImageType.MCUBOOT)
      {     
          DisplayMetadataMCUBoot((ImageMCUBoot)image);
      }
    }
    
    //---------------------------------------------------------------------------------
    private void DisplayMetadata(Image image)
    {
      // Each byte is shown as two hex digits, for example 3 as "03", with the decimal form drawn
      // next to it by the helper.
      tbStackMinor.Text = image.imageHdr.versionInfo.stackMinor.ToString("X2");
      tbStackMajor.Text = image.imageHdr.versionInfo.stackMajor.ToString("X2");      
      imageHdrUtils.DisplayStackVersionDec(lblStackReleaseDec, image);
      tbApplicationMinor.Text = image.imageHdr.versionInfo.appMinor.ToString("X2");
      tbApplicationMajor.Text = image.imageHdr.versionInfo.appMajor.ToString("X2");
      imageHdrUtils.DisplayApplicationVersionDec(lblApplicationReleaseDec, image);
      imageHdrUtils.DisplayWirelessTech(tbWirelessTech, lblWirelessTechBits, image.imageHdr.wirelessTech);

      tbImageInfoImageType.Text = image.imageHdr.imageInfo.imageType.ToString("X2");
      // The raw byte goes in the box and the helper's text for that value goes in the label beside
      // it.
      lblImageInfoImageTypeEnum.Text = imageHdrUtils.GetImageTypeStr(image.imageHdr.imageInfo.imageType);
      tbImageInfoCopyStatus.Text = image.imageHdr.imageInfo.copyStatus.ToString("X2");
      lblImageInfoCopyStatusEnum.Text = imageHdrUtils.GetCopyStatusStr(image.imageHdr.imageInfo.copyStatus);

      tbBimVersion.Text = image.imageHdr.bimVersion.ToString("X2");
      // BIM and metadata versions are shown both in hex and in plain decimal, for example 16 as
      // "10" and "16".
      lblBimVersionDec.Text = image.imageHdr.bimVersion.ToString();
      tbMetadataVersion.Text = image.imageHdr.metadataVersion.ToString("X2");
      lblMetadataVersionDec.Text = image.imageHdr.metadataVersion.ToString();

      DisplayCrcStatus(image);
    }

    private void DisplayMetadataMCUBoot(ImageMCUBoot image)
    {
        // The tuple holds major and minor as bytes, revision as a 16-bit value and build number as
        // a 32-bit value, so they are padded to 2, 2, 4 and 8 hex digits; revision 5 shows as
        // "0005".
        Tuple<byte, byte, UInt16, UInt32> version = image.imageHdr.Version;
        this.tbMCUBootVerMajor.Text = version.Item1.ToString("X2");
        this.tbMCUBootVerMinor.Text = version.Item2.ToString("X2");
        this.tbMCUBootVerRevision.Text = version.Item3.ToString("X4");
        this.tbMCUBootVerBuildNum.Text = version.Item4.ToString("X8");
    }
    
    //---------------------------------------------------------------------------------
    private void DisplayCrcStatus(Image image)
    {
      // The CRC is computed over the image and compared with the one stored in its header.
      uint crc = oadUtils.GetCRC32(image);
      if (!string.IsNullOrEmpty(tbImageFile.Text))
      {
        // Convert.ToByte turns the match into 1 and a mismatch into 0, which is the code the
        // status text lookup expects.
        lblCrcStatusEnum.Text = oadUtils.GetGeneralStatusStr(Convert.ToByte(image.imageHdr.crc == crc));
      }
      else
      {
        // With no file loaded there is nothing to judge, so the label is left blank.
        lblCrcStatusEnum.Text = string.Empty;
      }
    }    

    //=========================================================================================
    
    private void btnReadImageFile_Click(object sender, EventArgs e)
    {
      OpenFileDialog openFileDialog = new OpenFileDialog();

      try
      {
        openFileDialog.RestoreDirectory = true;
        // Starts in the last folder an image was read from or written to, or in the user's
        // documents folder the first time.
        if (Properties.Settings.Default.Oad_FileDirectory != null &&
            Properties.Settings.Default.Oad_FileDirectory.Length > 0)
        {
          openFileDialog.InitialDirectory = Properties.Settings.Default.Oad_FileDirectory;
        }
        else
        {
          openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        openFileDialog.Filter = "Image Files|*.bin;*.hex";
        openFileDialog.Title = "Select An Image File To Load";

        if (openFileDialog.ShowDialog() == DialogResult.OK)
        {
          bool readStatus = false;

          image = imageFile.AutoDetect(openFileDialog.FileName);
          if (image == null)
          {
            // Jumps to the catch below, which reports the error, blanks the file and size boxes
            // and hides both metadata panels.
            throw new Exception("Invalid image file");
          }

          if(image.Type == ImageType.BIM)
          {
              readStatus = imageFile.Read(openFileDialog.FileName, ref image);       
              
              gbImageMetadataMCUBootSummary.Hide();
              gbImageMetadataSummary.Show();               
          }
          else if(image.Type == ImageType.MCUBOOT)
          {
              readStatus = imageFile.Read(openFileDialog.FileName, ref image); 
              
              gbImageMetadataSummary.Hide();
              gbImageMetadataMCUBootSummary.Hide();                
              gbImageMetadataMCUBootSummary.Location = gbImageMetadataSummary.Location; // Set metadata locations to same, to prevent move between the image types
              gbImageMetadataMCUBootSummary.Show(); 
          }
          else
          {
              readStatus = false;
          }  

          // The name and folder are remembered only after a good read, so a bad file is not
          // reloaded on the next start.
          if (readStatus)
          {
            Properties.Settings.Default.Oad_FileName = openFileDialog.FileName;
            Properties.Settings.Default.Oad_FileDirectory = (new FileInfo(openFileDialog.FileName)).DirectoryName;
          }

          // The chosen name is shown even if the read returned false, which keeps the
          // file-dependent controls on.
          tbImageFile.Text = openFileDialog.FileName;

          DisplayImageData();
          FileUserInput();
        }
      }
      catch (Exception ex)
      {
        string strMsg = "Cannot Load The Image File" + Environment.NewLine + ex.Message + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, strMsg, moduleName);
        tbImageFile.Text = string.Empty;
        tbImageSizeBytes.Text = string.Empty;
        gbImageMetadataSummary.Hide();
        gbImageMetadataMCUBootSummary.Hide();
        FileUserInput();
      }

      // Reached on success and after the catch alike, so the dialog is always released.
      if(openFileDialog != null)
      {
          openFileDialog.Dispose();
      }
    }     

    private void btnWriteImageFile_Click(object sender, EventArgs e)
    {
      SaveFileDialog saveFile = null;

      try
      {
        saveFile = new SaveFileDialog();
        saveFile.RestoreDirectory = true;
        if (Properties.Settings.Default.Oad_FileDirectory != null &&
            Properties.Settings.Default.Oad_FileDirectory.Length > 0)
        {
          saveFile.InitialDirectory = Properties.Settings.Default.Oad_FileDirectory;
        }
        else
        {
          saveFile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }
        saveFile.Title = "Write Bin Image File";
        saveFile.Filter = "Bin Files|*.bin";
        saveFile.FilterIndex = 1;

        if (saveFile.ShowDialog() == DialogResult.OK)
        {
          // The folder is remembered as soon as the user picks a place, before the write itself is
          // tried.
          Properties.Settings.Default.Oad_FileDirectory = (new FileInfo(saveFile.FileName)).DirectoryName;
          
          bool writeStatus = false;
          // The cast picks the Write overload for the image's format; any other type is reported
          // through the catch below.
          if(image.Type == ImageType.BIM)
          {
            Image bimImg = (Image)image;
            writeStatus = imageFile.Write(saveFile.FileName, bimImg);              
          }
          else if(image.Type == ImageType.MCUBOOT)
          {
            ImageMCUBoot mcubootImg = (ImageMCUBoot)image;
            writeStatus = imageFile.Write(saveFile.FileName, mcubootImg);                
          }
          else
          {
             throw new Exception("Invalid image type");
          }     

          if (writeStatus)
          {
            string strMsg = "Bin Image File Write Completed" + Environment.NewLine + "Location = " + saveFile.FileName + Environment.NewLine;

            // The completion message goes to the device log only when a listener is set, and to a
            // message box in every successful case.
            if (DisplayMsgCallback != null) { DisplayMsgCallback(SharedAppObjs.MsgType.Info, strMsg); }

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Info, strMsg, moduleName);
          }
        }
      }
      catch (Exception ex)
      {
        string strMsg = "Error Writing Image File" + Environment.NewLine + ex.Message + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, strMsg, moduleName);
      }

      if(saveFile != null)
      {
          saveFile.Dispose();
      }
    } 
    
    private void tbFlashWordSize_KeyPress(object sender, KeyPressEventArgs e)
    {
      displayUtils.CheckNumericKeyPress(sender, e);
    }

    private void Hex_KeyPress(object sender, KeyPressEventArgs e)
    {
      displayUtils.CheckHexKeyPress(sender, e);
    }
    
    private void btnImageHdr_Click(object sender, EventArgs e)
    {
      // The editor works on the current BIM image; on OK its edited image replaces ours, on cancel
      // the old one stays.
      using (Forms.Oad.ImageHdrForm imageHdrForm = new Forms.Oad.ImageHdrForm((Image)image, devForm))
      {
        if (imageHdrForm.ShowDialog(this) == DialogResult.OK)
        {
          image = imageHdrForm.image;
        }
      }
      // Redrawn in both cases, so the panel always matches the image now held.
      DisplayImageData();
    } 
    
    private void EmptyError(string inputName, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      string msg = "Error Processing " + inputName + " Entry" + Environment.NewLine + "Input Area Cannot Be Empty" + Environment.NewLine;
      msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
    }

    //------------------------------------------------------------------------------------
    private void btnOadOptions_Click(object sender, EventArgs e)
    {
      using (Forms.Oad.OadOptionsForm form = new Forms.Oad.OadOptionsForm())
      {
        // While a download runs the options dialog opens read-only, so the settings in use cannot
        // change underneath it.
        form.UserInputControl(!oadRunning);
        form.ShowDialog();
      }
    }

    //------------------------------------------------------------------------------------
    private void btnSendImage_Click(object sender, EventArgs e)
    {
      try
      {
        // Base-16 parsing accepts an optional "0x" prefix, so "0x0001" gives 1; text that is not
        // hex, or a value above 0xFFFF, throws and is reported here.
        oadConnHandle = Convert.ToUInt16(tbOadConnHandle.Text, 16);
      }
      catch (Exception ex)
      {
        string strMsg = "Invalid Connection Handle" + Environment.NewLine + ex.Message + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, strMsg, moduleName);
        return;
      }

      // The handle must belong to a live link in the device form's list; this check also runs when
      // the button is acting as Cancel.
      if (!CheckForConnection(oadConnHandle))
      {
        string strMsg = "OAD Connection Issue" + Environment.NewLine + "Connection Handle Not Found" + Environment.NewLine + "Handle = 0x" + oadConnHandle.ToString("X4") + Environment.NewLine;
        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, strMsg, moduleName);
        devForm.DisplayMsg(SharedAppObjs.MsgType.Error, strMsg);
        return;
      }

      //  only modify controls in the Over The Air Download form
      OadUserInput(false);

      // A second click while running does not start anything; it asks the download to stop, and
      // completion then re-enables the controls.
      if (!oadRunning)
      {
        oadDownload = new OadDownload(devForm);
        // Both callbacks point back at this form, which is how progress and the final result reach
        // the UI.
        oadDownload.OadDownloadStatusCallback = new OadDownloadStatusDelegate(this.OadDownloadStatus);
        oadDownload.OadDownloadCompleteCallback = new OadDownloadCompleteDelegate(this.OadDownloadComplete);

        OadUtils.ConnectParameters updateConnectionParameters = new OadUtils.ConnectParameters();

        // With the OAD connection setting on, the current link parameters are saved first and then
        // replaced by the values from the settings; they are restored on failure or when Start
        // fails.
        if (Properties.Settings.Default.Oad_Connection_UseConnSettings)
        {
          SaveConnectionParameters();

          devForm.DisplayMsg(SharedAppObjs.MsgType.Info, "OAD - Update Connection Settings" + Environment.NewLine);
          updateConnectionParameters.minConnInt = Properties.Settings.Default.Oad_Connection_MinInterval;
          updateConnectionParameters.maxConnInt = Properties.Settings.Default.Oad_Connection_MaxInterval;
          updateConnectionParameters.peripheralLatency = Properties.Settings.Default.Oad_Connection_PeripheralLatency;
          updateConnectionParameters.supervisionTimeout = Properties.Settings.Default.Oad_Connection_SupervisionTimeout;
          oadUtils.SetConnectionParameters(oadConnHandle, updateConnectionParameters);
        }

        using (MemoryStream ms = new MemoryStream())
        {
          using (BinaryWriter bw = new BinaryWriter(ms))
          {
            // For BIM the header is serialised through the writer and those bytes replace
            // oadImage; the MemoryStream is read before the writer is disposed.
            if(image.Type == ImageType.BIM)
            {
                Image bimImg = (Image)image;
                imageHdrUtils.Write(bw, bimImg, null, false);                    
                bimImg.oadImage.Clear();
                bimImg.oadImage.AddRange(ms.ToArray());        
            }
            else if(image.Type == ImageType.MCUBOOT)
            {
                ImageMCUBoot mcubootImg = (ImageMCUBoot)image;
                mcubootImg.oadImage.Clear();
                // For MCUBoot the header's payload bytes become the data to send, with no
                // serialising step.
                mcubootImg.oadImage.AddRange(mcubootImg.imageHdr.payload);
            }
          }
        }

        //  get the selected connect info
        ConnectInfo oadConnectInfo = null;
        // The matching connection record is deep-copied, so the download works on its own snapshot
        // rather than on the shared list entry; it stays null if no handle matches.
        foreach (ConnectInfo connectInfo in devForm.connectInfoList)
        {
          if (connectInfo.handle == oadConnHandle)
          {
            oadConnectInfo = DataUtils.DeepCopy<ConnectInfo>(connectInfo);
            break;
          }
        }

        // Without the OAD connection setting this passes the values last captured by
        // SaveConnectionParameters, or defaults if none were ever captured.
        OadUtils.ConnectParameters connectParams = this.connectParameters;
        if (Properties.Settings.Default.Oad_Connection_UseConnSettings)
        {
          connectParams = updateConnectionParameters;
        }

        // The log is reopened per download only when the overwrite option is set, so each run
        // starts a fresh log.
        if (SharedAppObjs.overwriteOadLog) { SharedObjects.log.Reopen(); }

        // Set before Start, so that the status the download reports from the start is shown.
        oadRunning = true;
        if (!oadDownload.Start(oadConnHandle, image, oadConnectInfo, connectParams, 
          this.cbExternalFlash.Checked, this.cbSecure.Checked))
        {
          // If Start fails, completion is not awaited, so the connection settings are restored
          // and the controls re-enabled here. Otherwise OadDownloadComplete does both.
          if (Properties.Settings.Default.Oad_Connection_UseConnSettings) { RestoreConnectionParameters(); }
          oadRunning = false;
          OadUserInput(true);
        }
        else
        {
          oadRunning = true;
        }
      }
      else
      {
        oadDownload.Stop(true);
      }      
    }  

    /// <summary>
    /// Locks or unlocks the file and header controls during a download; the Send button stays
    /// enabled because it doubles as Cancel, and its caption shows which.
    /// </summary>
    private void OadUserInput(bool enabled)
    {
        btnReadImageFile.Enabled = enabled;
        btnWriteImageFile.Enabled = enabled;
        cbExternalFlash.Enabled = enabled;
        cbSecure.Enabled = enabled;
        // In unit-test mode the header button stays usable even while a download runs.
        if (!SharedAppObjs.unitTest)
        {
            btnImageHdr.Enabled = enabled;
        }
        else
        {
            btnImageHdr.Enabled = true;
        }
        tbOadConnHandle.Enabled = enabled;        

        if (enabled)
        {
          btnSendImage.Text = "Send";
        }
        else
        {
          btnSendImage.Text = "Cancel";
        }
        // The device form and the optional listener are told too, so controls outside this form
        // follow the same state.
        devForm.SelectedOperationFormEnabled(enabled);

        if (OadUserInputCallback != null) { OadUserInputCallback(enabled); }
    }

    /// <summary>
    /// The Read button is left out, so a file can always be chosen; everything that needs a loaded
    /// image follows whether the file box has a name.
    /// </summary>
    private void FileUserInput()
    {
      bool inputEnabled = true;
      if (string.IsNullOrEmpty(tbImageFile.Text)) { inputEnabled = false;}

      btnWriteImageFile.Enabled = inputEnabled;
      cbExternalFlash.Enabled = inputEnabled;
      cbSecure.Enabled = inputEnabled;
      btnImageHdr.Enabled = inputEnabled;
      tbOadConnHandle.Enabled = inputEnabled;

      btnSendImage.Enabled = inputEnabled;
    }

    public void OadDownloadStatus(SharedAppObjs.MsgType msgType, string statusMsg, bool logMsg)
    {
      // OadDownload may call from another thread; Invoke runs this method again on the UI thread
      // and waits for it, and a failed invoke is ignored.
      if (this.InvokeRequired)
      {
        try
        {
          this.Invoke(new OadDownloadStatusDelegate(this.OadDownloadStatus), new object[] { msgType, statusMsg, logMsg });
        }
        catch
        {
        }
      }
      else
      {
        // A status still on its way when the download has ended must not hide the final status.
        if (statusMsg != null && oadRunning)
        {
          tbOadStatus.ForeColor = SystemColors.WindowText;
          tbOadStatus.Text = statusMsg;

          // When asked, the same text is also written to the device form's message log.
          if (logMsg) { devForm.DisplayMsg(msgType, statusMsg + Environment.NewLine); }
        }
      }
    }
    
    //------------------------------------------------------------------------------------
    public void OadDownloadComplete(bool success)
    {
      if (this.InvokeRequired)
      {
        try
        {
          this.Invoke(new OadDownloadCompleteDelegate(this.OadDownloadComplete), new object[]{ success });
        }
        catch
        {
          //Remote device is probably disconnected and the main form is about to close
        }
      }
      else
      {
        string statusMsg = string.Empty;

        // Success leaves the connection parameters set for OAD; only the failure path puts the
        // saved ones back.
        if (success)
        {         
          statusMsg = "OAD Download Successful";
          tbOadStatus.ForeColor = Color.Green;
          devForm.DisplayMsg(SharedAppObjs.MsgType.Info, statusMsg + Environment.NewLine);
        }
        else
        {
          if (Properties.Settings.Default.Oad_Connection_UseConnSettings)
          {
            devForm.DisplayMsg(SharedAppObjs.MsgType.Info, "OAD - Restore Connection Settings" + Environment.NewLine);
            RestoreConnectionParameters();
          }
                     
          // A detailed reason from the download is shown when it gave one; otherwise a general
          // failure text is used.
          if (!string.IsNullOrEmpty(oadDownload.extendedErrorMessage)) 
          { 
            statusMsg = "OAD Failure: " + oadDownload.extendedErrorMessage; 
          }
          else
          {
            statusMsg = "OAD Download Not Successful";
          }            
          tbOadStatus.ForeColor = Color.Red;
          devForm.DisplayMsg(SharedAppObjs.MsgType.Error, statusMsg + Environment.NewLine);
        }

        // oadRunning is cleared only after the final text is set, so status messages already
        // queued are dropped instead of overwriting it.
        tbOadStatus.Text = statusMsg;
        oadRunning = false;
        OadUserInput(true);
      }
    }

    private void SaveConnectionParameters()
    {
      // Reads the values currently set in the device form's connection settings, which are taken
      // as the link's parameters before OAD changes them.
      connectParameters.minConnInt = ((DiscoverConnectItf)devForm.discoverConnectForm).connectionSettingsForm.GetMinConnInt();
      connectParameters.maxConnInt = ((DiscoverConnectItf)devForm.discoverConnectForm).connectionSettingsForm.GetMaxConnInt();
      connectParameters.peripheralLatency = ((DiscoverConnectItf)devForm.discoverConnectForm).connectionSettingsForm.GetPeripheralLatency();
      connectParameters.supervisionTimeout = ((DiscoverConnectItf)devForm.discoverConnectForm).connectionSettingsForm.GetSupervisionTimeout();
    }

    private void RestoreConnectionParameters()
    {
      // A link that dropped during the download is skipped, so parameters are only sent to a
      // handle still in the list.
      if (CheckForConnection(oadConnHandle))
      {
        oadUtils.SetConnectionParameters(oadConnHandle, connectParameters);
      }
    }

    /// <summary>
    /// Linear search of the device form's connection list; an empty list, or a handle with no
    /// match, gives false.
    /// </summary>
    private bool CheckForConnection(UInt16 connectHandle)
    {
      bool found = false;

      foreach (ConnectInfo connectInfo in devForm.connectInfoList)
      {
        if (connectInfo.handle == connectHandle)
        {
          found = true;
          break;
        }
      }

      return found;
    } 

    private void plOverTheAirDownload_Paint(object sender, PaintEventArgs e)
    {
      // The warning label starts hidden and this handler only ever hides it, on each repaint of
      // the panel.
      if (!SecSigner.UsingDefaultKeys)
      {
        lblWarningKeys.Visible = false;
      }
    }
    
    private void btnImageHeaderMCUBoot_Click(object sender, EventArgs e)
    {
      // Same as the BIM header button, but for the MCUBoot editor; the cast matches because this
      // button sits on the MCUBoot panel, which is only shown for MCUBoot images.
      using (Forms.Oad.ImageHdrMCUBootForm imageHdrForm = new Forms.Oad.ImageHdrMCUBootForm((ImageMCUBoot)(this.image), devForm))
      {
        if (imageHdrForm.ShowDialog(this) == DialogResult.OK)
        {
            this.image = imageHdrForm.image;
        }
      }
      DisplayImageData();
    } 
  }
}
