/*
 * Defines the image control characteristic: its UUID, built at construction from the image control
 * service identifier, plus the command and response codes, command payloads and status codes used
 * by image control messages.
 */
using BTool.Forms;
using GaldaRo;
using OadAttrs = BTool.OadAttrInfo;

namespace BTool
{
  public class ImageControl
  {
    private OadUtils oadUtils;

    // attribute info
    public OadAttrs.CharCfgInfo charCfgInfo = new OadAttrs.CharCfgInfo();
    public DataUtils dataUtils = new DataUtils();

    /// <summary>
    /// Private, so outside code can only create instances through the constructor that sets the
    /// UUID.
    /// </summary>
    private ImageControl() { }

    public ImageControl(DeviceForm deviceForm)
    {
      // oadUtils must exist before the UUID is built, because the UUID comes from its 128-bit base
      // UUID call with the image control identifier.
      oadUtils = new OadUtils(deviceForm);

      // initialize attribute info
      // - byte array to string in fwd byte order
      charCfgInfo.uuid = dataUtils.GetStringFromBytes(oadUtils.TiBaseUuid128Fwd((ushort)OadAttrs.ServiceDescUuid.Image_Control_UUID), string.Empty, false);
    }

    public class Msg
    {
      /// <summary>
      /// Codes jump from 0x09 to 0x10, so GetDeviceTypeCmd is 16, not 10; each response shares its
      /// command's value.
      /// </summary>
      public enum Cmd
      {
        GetOadBlockSizeCmd    = 0x01,
        SetImageCountCmd      = 0x02,
        StartOadCmd           = 0x03,
        EnableOadImageCmd     = 0x04,
        CancelOadCmd          = 0x05,
        DisableOadImageBlockCmd = 0x06,
        GetSoftwareVersionCmd = 0x07,
        GetOadImageStatusCmd  = 0x08,
        GetProfileVersionCmd  = 0x09,
        GetDeviceTypeCmd      = 0x10,
        GetStoredImagesInfoCmd= 0x11,
      }

      public enum Rsp
      {
        GetOadBlockSizeRsp    = 0x01,
        SetImageCountRsp      = 0x02,
        StartOadRsp           = 0x03,
        EnableOadImageRsp     = 0x04,
        CancelOadRsp          = 0x05,
        DisableOadImageBlockRsp = 0x06,
        GetSoftwareVersionRsp = 0x07,
        GetOadImageStatusRsp  = 0x08,
        GetProfileVersionRsp  = 0x09,
        GetDeviceTypeRsp      = 0x10,
        GetStoredImagesInfoRsp= 0x11,
        /// <summary>
        /// Has no matching Cmd value.
        /// </summary>
        ImageBlockWriteRsp    = 0x12,
      }
    }

    /// <summary>
    /// Enable OAD Image Command Data: control
    /// </summary>
    public class EnableOADImageCmdData
    {
      public ImageInfo imageInfo = new ImageInfo();
    }

    /// <summary>
    /// Image Info: located inside image header but also used separately to control A & B images
    /// </summary>
    public class ImageInfo
    {
      /// <summary>
      /// ImageControlUtils.Read overwrites these defaults only for the fields actually present in
      /// the command bytes.
      /// </summary>
      public byte imageType = 0x03;
      public byte imageNumber = 0xFF;
      public ushort wirelessTech = 0x0001;
    }

    public class GetStoredImagesInfoCmdData
    {
      public byte totalNumImages = 0x00;
      public ImageInfo imageInfo = new ImageInfo();
    }

    /// <summary>
    /// Tells how many ImageInfo fields a command carries: none, the type byte alone, or type,
    /// number and technology (4 bytes).
    /// </summary>
    public enum EnableOADImageCmdType
    {
      LastImage = 0,
      ImageType,
      ImageTypeNumberTech
    }

    public enum ImageInfoOptions
    {
      OnChipFlash = 0,
      ExternalFlash
    }

    /// <summary>
    /// Values count up from OAD_SUCCESS = 0, so OAD_DL_COMPLETE is 14.
    /// </summary>
    public enum Status
    {
      // error cases
      OAD_SUCCESS = 0,
      OAD_CRC_ERR,
      OAD_FLASH_ERR,
      OAD_BUFFER_OFL,
      OAD_ALREADY_STARTED,
      OAD_NOT_STARTED,
      OAD_DL_NOT_COMPLETE,
      OAD_NO_RESOURCES,
      OAD_IMAGE_TOO_BIG,
      OAD_INCOMPATIBLE_IMAGE,

      OAD_INVALID_FILE,
      OAD_INCOMPATIBLE_FILE,
      OAD_AUTH_FAIL,
      OAD_NOT_SUPPORTED,

      // success cases
      OAD_DL_COMPLETE
    }
  }
}
