using System.IO;
using BTool.Forms;
using OadAttrs = BTool.OadAttrInfo;
using GaldaRo;

namespace BTool
{
  /// <summary>
  /// Builds the start/reset command sent on the 0xFFD1 characteristic.
  /// </summary>
  public class StartReset
  {
    private OadUtils oadUtils;

    // attribute info
    public OadAttrs.CharCfgInfo charCfgInfo = new OadAttrs.CharCfgInfo();
    public DataUtils dataUtils = new DataUtils();
    

    private StartReset() { }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceForm"></param>
    public StartReset(DeviceForm deviceForm)
    {
      oadUtils = new OadUtils(deviceForm);

      // initialize attribute info
      // - byte array to string in fwd byte order
      charCfgInfo.uuid = dataUtils.GetStringFromBytes(oadUtils.TiBaseUuid128Fwd((ushort)OadAttrs.ServiceDescUuid.Reset_Char_UUID), string.Empty, false);
    }


/// <summary>
/// Loads the start or reset command
/// </summary>
/// <param name="imageHdr">image header</param>
/// <param name="securityType">secure or not</param>
/// <param name="securityInfo">signing info</param>
/// <param name="startResetData">start or reset command</param>
public void Load(ImageHdr imageHdr, Command command, OadAttrs.SecurityType securityType, 
                ImageHdr.SecurityInfo securityInfo, ref StartResetData startResetData)
{
  //populate the 'data' command
  startResetData.command = (byte)command;

  // A deep copy is made, so changing the caller's securityInfo later does not change this command.
  if (securityInfo != null && securityType == OadAttrs.SecurityType.Secure1)
  {
    startResetData.securityInfo = DataUtils.DeepCopy(securityInfo);
  }
}

/// <summary>
/// The header is not used by either overload; only the command and the security info count.
/// </summary>
public void Load(ImageHdrMCUBoot imageHdr, Command command, OadAttrs.SecurityType securityType, ImageHdr.SecurityInfo securityInfo, ref StartResetData startResetData)
{
  //populate the 'data' command
  startResetData.command = (byte)command;

  if (securityInfo != null && securityType == OadAttrs.SecurityType.Secure1)
  {
    startResetData.securityInfo = DataUtils.DeepCopy(securityInfo);
  }
}


    /// <summary>
    /// Writes out the start reset command
    /// </summary>
    /// <param name="bwImage">stream to place image in</param>
    /// <param name="securityType">Secure or not</param>
    /// <param name="startResetData">start reset command</param>
    public void Write(BinaryWriter bwImage, OadAttrs.SecurityType securityType, StartResetData startResetData)
    {
      MemoryStream imageMem = new MemoryStream();
      BinaryWriter bwImageMem = new BinaryWriter(imageMem);

      // Only the command byte goes out; stored securityInfo is not written.
      bwImageMem.Write(startResetData.command);

      bwImageMem.Flush();

      //copy to the images
      bwImage.Write(imageMem.ToArray());
    }


    // types
    public class StartResetData
    {
      public byte command;
      public ImageHdr.SecurityInfo securityInfo;
    }

    /// <summary>
    /// The numeric values are sent as the single command byte.
    /// </summary>
    public enum Command
    {
      ResetTarget = 0,
      StartOad = 1
    }
  }
}
