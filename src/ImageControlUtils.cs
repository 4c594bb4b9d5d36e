/*
 * Parses and writes the optional payload of the enable-image command, and checks that a message
 * stream was fully consumed. Read picks the command type from how many bytes remain, and Write
 * emits exactly the fields that type names, so a type set by Read round-trips through Write.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BTool.Forms;
using GaldaRo;

namespace BTool
{
  public class ImageControlUtils
  {
    private const string moduleName = "ImageControlUtils";

    private DeviceForm devForm;

    // message box container
    private GaldaRo.MsgBox msgBox = new GaldaRo.MsgBox();

    private ImageControlUtils() { }

    public ImageControlUtils(DeviceForm deviceForm)
    {
      devForm = deviceForm;
    }

    public void Read(BinaryReader brCommand, ref ImageControl.EnableOADImageCmdType cmdType, ref ImageControl.EnableOADImageCmdData cmdData)
    {
      if (cmdData != null)
      {
        // With no bytes left, cmdType and cmdData stay as passed in, so the caller's value, such
        // as LastImage, stands.
        if (brCommand.BaseStream.Position != brCommand.BaseStream.Length)
        {
          cmdData.imageInfo.imageType = brCommand.ReadByte();
          cmdType = ImageControl.EnableOADImageCmdType.ImageType;

          // The second group needs three more bytes: one image number and a two-byte little-endian
          // wirelessTech; with only one or two bytes left, ReadUInt16 throws EndOfStreamException.
          if (brCommand.BaseStream.Position != brCommand.BaseStream.Length)
          {
            // image number
            cmdData.imageInfo.imageNumber = brCommand.ReadByte();
            // wireless technology
            cmdData.imageInfo.wirelessTech = brCommand.ReadUInt16();
            cmdType = ImageControl.EnableOADImageCmdType.ImageTypeNumberTech;
          }
        }
      }
    }

    public void Write(BinaryWriter bwCommand, ImageControl.EnableOADImageCmdType cmdType, ImageControl.EnableOADImageCmdData cmdData)
    {
      // LastImage writes nothing; ImageTypeNumberTech writes 4 bytes, with wirelessTech
      // little-endian.
      if (cmdData != null && cmdType != ImageControl.EnableOADImageCmdType.LastImage)
      {
        if (cmdType == ImageControl.EnableOADImageCmdType.ImageType)
        {
          // image type
          bwCommand.Write(cmdData.imageInfo.imageType);
        }
        else if (cmdType == ImageControl.EnableOADImageCmdType.ImageTypeNumberTech)
        {
          // image type
          bwCommand.Write(cmdData.imageInfo.imageType);

          // image number
          bwCommand.Write(cmdData.imageInfo.imageNumber);

          // wireless technology
          bwCommand.Write(cmdData.imageInfo.wirelessTech);
        }
      }
    }

    // perform end of stream check
    public bool CheckStreamEnd(Stream stream, Form form, string userMsg, string myModuleName)
    {
      bool success = true;

      // A null stream counts as fully read and returns true.
      if (stream != null)
      {
        // Leftover bytes go to both a warning box and the device form's log; for example, length
        // 10 at position 7 reports 3 bytes.
        if (stream.Position != stream.Length)
        {
          // message box
          string msg = userMsg + Environment.NewLine + "Extra Unprocessed Bytes In Message Data" + Environment.NewLine +
                  "Number of Bytes = " + (stream.Length - stream.Position).ToString() + Environment.NewLine;

          // message box
          msgBox.UserMsgBox(form, MsgBox.MsgTypes.Warning, msg, myModuleName);

          // display msg
          devForm.DisplayMsg(SharedAppObjs.MsgType.Warning, msg);

          success = false;
        }
      }

      return (success);
    }
  }
}
