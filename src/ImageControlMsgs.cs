/*
 * Builds outgoing image-control command messages as byte arrays and parses the matching response
 * payloads from a BinaryReader. Each command builder writes a one-byte command code from
 * ImageControl.Msg.Cmd, sometimes followed by parameters. On failure it reports the error and
 * returns an empty array. Each response parser reads its fields into ref parameters and then
 * returns whatever imageControlUtils.CheckStreamEnd reports for the rest of the stream. Every
 * error path shows its text on the DeviceForm given to the constructor, and most also raise a
 * dialog on SharedObjects.mainWin.
 */
using System;
using System.IO;
using GaldaRo;
using BTool.Forms;

namespace BTool
{
    public class ImageControlMsgs
    {
        /// <summary>
        /// Passed to every error display so each message names this class as its source.
        /// </summary>
        const string moduleName = "ImageControlMsgs";

        /// <summary>
        /// Used only by GetSoftwareVersionRsp, which hands it the version fields to parse.
        /// </summary>
        ImageHdrUtils imageHdrUtils;
        /// <summary>
        /// Serialises the EnableOadImageCmd parameters and performs the stream-end check whose
        /// result every response parser returns.
        /// </summary>
        ImageControlUtils imageControlUtils;
        /// <summary>
        /// Every catch block sends its error text here, so it must be set before any method runs.
        /// </summary>
        DeviceForm devForm;

        /// <summary>
        /// Used by the response parsers to raise an error dialog alongside the form message.
        /// </summary>
        MsgBox msgBox = new MsgBox();
        /// <summary>
        /// Used by the command builders and GetStoredImagesInfoRsp to show exception details.
        /// </summary>
        DisplayUtils displayUtils = new DisplayUtils();

        #region Message Processing
        /// <summary>
        /// Being private, this constructor forces callers to supply a DeviceForm; without one,
        /// devForm would be null in every catch block.
        /// </summary>
        private ImageControlMsgs()
        {
        }

        /// <summary>
        /// Both helpers receive the same form as this class, so their messages and the ones raised
        /// here end up in one place.
        /// </summary>
        public ImageControlMsgs(DeviceForm deviceForm)
        {
            devForm = deviceForm;
            imageControlUtils = new ImageControlUtils(devForm);
            imageHdrUtils = new ImageHdrUtils(devForm);
        }

        /// <summary>
        /// The result is a single byte, the command code; data starts as an empty array so a
        /// failure returns zero bytes rather than null.
        /// </summary>
        public byte[] GetOadBlockSizeCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    // The writer is disposed before ToArray is called, so every written byte is in
                    // the MemoryStream; ToArray still works after the writer has closed that
                    // stream.
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetOadBlockSizeCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetOadBlockSizeCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads two bytes as a little-endian ushort, e.g. 0x00 0x02 gives 512. If the read throws,
        /// blockSize keeps the caller's value, yet the method still returns the CheckStreamEnd
        /// result.
        /// </summary>
        public bool GetOadBlockSizeRsp(BinaryReader brMsgRsp,
                                       ref ushort blockSize)
        {
            string errorMsg = "Error With GetOadBlockSizeRsp";

            try
            {
                blockSize = brMsgRsp.ReadUInt16();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            // The return value depends only on this check, not on whether the read above
            // succeeded.
            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is two bytes, the command code then imageCount, e.g. imageCount 2 gives
        /// [code, 0x02].
        /// </summary>
        public byte[] SetImageCountCmd(byte imageCount)
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.SetImageCountCmd);
                        bwMsg.Write(imageCount);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With SetImageCountCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// The response payload is one status byte; a failed read leaves status unchanged.
        /// </summary>
        public bool SetImageCountRsp(BinaryReader brMsgRsp,
                                     ref byte status)
        {
            string errorMsg = "Error With SetImageCountRsp";

            try
            {
                status = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] StartOadCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.StartOadCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With StartOadCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads four little-endian bytes, e.g. 0x01 0x00 0x00 0x00 gives blockNum 1.
        /// </summary>
        public bool StartOadRsp(BinaryReader brMsgRsp,
                                ref UInt32 blockNum)
        {
            string errorMsg = "Error With StartOadRsp";

            try
            {
                blockNum = brMsgRsp.ReadUInt32();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The command code is followed by whatever imageControlUtils.Write emits for cmdType and
        /// cmdData.
        /// </summary>
        public byte[] EnableOadImageCmd(ImageControl.EnableOADImageCmdType cmdType,
                                        ImageControl.EnableOADImageCmdData cmdData)
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.EnableOadImageCmd);
                        // If this throws, data is never assigned from the stream, so the caller
                        // gets an empty array instead of a partial message.
                        imageControlUtils.Write(bwMsg, cmdType, cmdData);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With EnableOadImageCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads a one-byte status; a failed read leaves status at the caller's value.
        /// </summary>
        public bool EnableOadImageRsp(BinaryReader brMsgRsp,
                                      ref byte status)
        {
            string errorMsg = "Error With EnableOadImageRsp";

            try
            {
                status = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] CancelOadCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.CancelOadCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With CancelOadCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads a one-byte status, then returns the stream-end check result as every parser here
        /// does.
        /// </summary>
        public bool CancelOadRsp(BinaryReader brMsgRsp,
                                 ref byte status)
        {
            string errorMsg = "Error With CancelOadRsp";

            try
            {
                status = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] DisableOadImageBlockCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.DisableOadImageBlockCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With DisableOadImageBlockCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads a one-byte status; the return value comes from CheckStreamEnd alone.
        /// </summary>
        public bool DisableOadImageBlockRsp(BinaryReader brMsgRsp,
                                            ref byte status)
        {
            string errorMsg = "Error With DisableOadImageBlockRsp";

            try
            {
                status = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] GetSoftwareVersionCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetSoftwareVersionCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetSoftwareVersionCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Field parsing is delegated to imageHdrUtils.Read, so the layout of the version payload
        /// is fixed there, not here.
        /// </summary>
        public bool GetSoftwareVersionRsp(BinaryReader brMsgRsp,
                                          ref ImageHdr.VersionInfo versionInfo)
        {
            string errorMsg = "Error With GetSoftwareVersionRsp";

            try
            {
                imageHdrUtils.Read(brMsgRsp, ref versionInfo);
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] GetOadImageStatusCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetOadImageStatusCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetOadImageStatusCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads a one-byte status; if the read throws, status keeps its earlier value.
        /// </summary>
        public bool GetOadImageStatusRsp(BinaryReader brMsgRsp,
                                         ref byte status)
        {
            string errorMsg = "Error With GetOadImageStatusRsp";

            try
            {
                status = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] GetProfileVersionCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetProfileVersionCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetProfileVersionCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads one byte into profileVersion.
        /// </summary>
        public bool GetProfileVersionRsp(BinaryReader brMsgRsp,
                                         ref byte profileVersion)
        {
            string errorMsg = "Error WithGetProfileVersionRsp";

            try
            {
                profileVersion = brMsgRsp.ReadByte();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is a single command byte with no parameters.
        /// </summary>
        public byte[] GetDeviceTypeCmd()
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetDeviceTypeCmd);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetDeviceTypeCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }

        /// <summary>
        /// Reads four bytes as a little-endian uint, e.g. 0x04 0x00 0x00 0x00 gives deviceType 4.
        /// </summary>
        public bool GetDeviceTypeRsp(BinaryReader brMsgRsp,
                                     ref UInt32 deviceType)
        {
            string errorMsg = "Error With GetDeviceTypeRsp";

            try
            {
                deviceType = brMsgRsp.ReadUInt32();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// The result is two bytes: the GetStoredImagesInfoCmd code followed by imageInfoOptions.
        /// </summary>
        public byte[] GetStoredImagesInfo(byte imageInfoOptions)
        {
            byte[] data = new byte[0];

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    using (BinaryWriter bwMsg = new BinaryWriter(ms))
                    {
                        bwMsg.Write((byte)ImageControl.Msg.Cmd.GetStoredImagesInfoCmd);
                        bwMsg.Write(imageInfoOptions);
                    }

                    data = ms.ToArray();
                }
            }

            catch (Exception ex)
            {
                string errorMsg = "Error With GetStoredImagesInfoCmd";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorMsg, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorMsg);
            }

            return data;
        }
       
        /// <summary>
        /// Expects five bytes in order: total image count, image type, image number, then a
        /// two-byte little-endian wireless-technology value. If the payload ends early, the fields
        /// read so far stay updated and the rest keep their old values.
        /// </summary>
        public bool GetStoredImagesInfoRsp(BinaryReader brMsgRsp,
                                         ref ImageControl.GetStoredImagesInfoCmdData cmdData)
        {
            string errorMsg = "Error With GetStoredImagesInfoRsp";

            try
            {
                cmdData.totalNumImages = brMsgRsp.ReadByte();
                cmdData.imageInfo.imageType = brMsgRsp.ReadByte();
                cmdData.imageInfo.imageNumber = brMsgRsp.ReadByte();
                cmdData.imageInfo.wirelessTech = brMsgRsp.ReadUInt16();
            }
            catch (Exception ex)
            {
                string errorString = "Error With GetDeviceTypeRsp";
                displayUtils.DisplayException(SharedObjects.mainWin, ref errorString, ex, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, errorString);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }

        /// <summary>
        /// Reads five bytes, a status byte then a four-byte little-endian next block number. For
        /// example, 0x00 0x05 0x00 0x00 0x00 gives status 0 and nextBlockNum 5.
        /// </summary>
        public bool ImageBlockWriteRsp(BinaryReader brMsgRsp,
                                       ref byte status,
                                       ref UInt32 nextBlockNum)
        {
            string errorMsg = "Problem Getting ImageBlockWriteRsp";

            try
            {
                status = brMsgRsp.ReadByte();
                nextBlockNum = brMsgRsp.ReadUInt32();
            }
            catch (Exception ex)
            {
                string msg = errorMsg + Environment.NewLine +
                             ex.Message + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, msg);
            }

            return (imageControlUtils.CheckStreamEnd(brMsgRsp.BaseStream, SharedObjects.mainWin, errorMsg, moduleName));
        }
        #endregion
    }
}
