/*
 * Each Send overload turns one command object into a parameter byte list and passes the object and
 * the list to SendCmd. Most overloads write the object's fields in a fixed order through a
 * BinaryWriter over a MemoryStream, so the order of the Write calls is the order of bytes on the
 * wire. Commands that carry a device address first convert the address text and stop without
 * sending when the conversion fails or gives the wrong length. Every overload catches any
 * exception and returns what HandleException returns. Commands without parameters pass either an
 * empty list or null to SendCmd.
 */
using System;
using System.Collections.Generic;
using System.IO;

using GaldaRo;

namespace BTool
{
    /// <summary>
    /// CmdSender is to send command from GUI case/task to the up layer according specified command frame
    /// </summary>
    /// 
    /// 
    public partial class SendCmds
    {
        /// <summary>
        /// Builds the create-sync parameters and sends them in this order: SID, options mask,
        /// address type, six address bytes, skip, sync timeout, and CTE-types mask. The address is
        /// checked before anything is written. When the check fails, the method returns the result
        /// of an error handler and never calls SendCmd.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_PeriodicAdvCreateSync obj)
        {
            // The true here is only a starting value, because every path below replaces bRet with
            // SendCmd's result or with an error handler's result.
            Boolean bRet = true;

            try
            {
                // Check the length and convert the network address
                byte[] advAddress = devUtils.String2BDA_LSBMSB(obj.advAddress);
                // A null result means the address text could not be converted at all.
                // HandleInvalidAddress then decides the return value, and no packet is built.
                if (advAddress == null)
                {
                    bRet = HandleInvalidAddress(obj.advAddress);
                }
                else if (advAddress.Length != 6)
                {
                    // A converted address must be exactly six bytes. For example, a five-byte
                    // result lands here, and the command is not sent.
                    bRet = HandleInvalidAddrLength(obj.advAddress.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    // The writer fills the memory stream. ToArray copies only what has been
                    // written so far, so the copy into parametersPKG must come after the last
                    // Write.
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // BinaryWriter writes each value in the size of its declared type, and
                            // it writes multi-byte values least significant byte first. Changing
                            // the type of any obj field therefore changes the packet layout.
                            binaryWriter.Write(obj.advSID);
                            // The two option flags are cast to bytes and merged by
                            // GetPeriodicAdvSyncOptionsMask into one value, which fills a single
                            // field.
                            binaryWriter.Write(GetPeriodicAdvSyncOptionsMask((Byte)obj.optionUsePeriodicAdvList, (Byte)obj.optionPeriodicAdvReport));
                            binaryWriter.Write((Byte)obj.advAddrType);
                            // Write(byte[]) emits the six converted bytes exactly in the order
                            // String2BDA_LSBMSB returned them, with no length prefix.
                            binaryWriter.Write(advAddress);
                            binaryWriter.Write(obj.skip);
                            binaryWriter.Write(obj.syncTimeout);
                            // Five separate CTE flags are cast to bytes and folded into one value
                            // by GetPeriodicAdvSyncCteTypesMask. This value is the last field of
                            // the packet.
                            binaryWriter.Write(GetPeriodicAdvSyncCteTypesMask((Byte)obj.syncTypeDoNotSyncAoaCte, (Byte)obj.syncTypeDoNotSyncAodCte1us, (Byte)obj.syncTypeDoNotSyncAodCte2us, (Byte)obj.syncTypeNotInUse, (Byte)obj.syncTypeSyncWithCteOnly));
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    // SendCmd receives both the command object and the finished byte list, and its
                    // return value becomes the result of this method.
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                // Any exception raised by conversion, writing or sending ends up here. Only the
                // command name and the exception message are passed on, and the handler's return
                // value is what the caller gets.
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// This command has no parameters. A writer is opened but nothing is written to it, so
        /// ToArray yields an empty array and SendCmd gets an empty list rather than null.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_PeriodicAdvCreateSyncCancel obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Terminating a sync sends only the sync handle, written in the size of the syncHandle
        /// field.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_PeriodicAdvTerminateSync obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.syncHandle);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Sends the sync handle followed by the Enable value. Each is written in its declared
        /// size, so changing the type of Enable changes the packet length.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_SetPeriodicAdvReceiveEnable obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.syncHandle);
                        binaryWriter.Write(obj.Enable);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Adding a device to the periodic advertiser list writes the address type as one byte,
        /// then the six address bytes, then the SID. In create-sync the SID comes first, so these
        /// two layouts are not interchangeable.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_AddDeviceToPeriodicAdvList obj)
        {
            Boolean bRet = true;

            try
            {
                // Check the length and convert the network address
                byte[] advAddress = devUtils.String2BDA_LSBMSB(obj.advAddress);
                if (advAddress == null)
                {
                    bRet = HandleInvalidAddress(obj.advAddress);
                }
                else if (advAddress.Length != 6)
                {
                    bRet = HandleInvalidAddrLength(obj.advAddress.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            binaryWriter.Write((Byte)obj.advAddrType);
                            binaryWriter.Write(advAddress);
                            binaryWriter.Write(obj.advSID);
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Removal uses the same three fields in the same order as the add command above, after the
        /// same address checks.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_RemoveDeviceFromPeriodicAdvList obj)
        {
            Boolean bRet = true;

            try
            {
                // Check the length and convert the network address
                byte[] advAddress = devUtils.String2BDA_LSBMSB(obj.advAddress);
                if (advAddress == null)
                {
                    bRet = HandleInvalidAddress(obj.advAddress);
                }
                else if (advAddress.Length != 6)
                {
                    bRet = HandleInvalidAddrLength(obj.advAddress.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            binaryWriter.Write((Byte)obj.advAddrType);
                            binaryWriter.Write(advAddress);
                            binaryWriter.Write(obj.advSID);
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the list size carries no parameters. As with the cancel command, an empty list
        /// rather than null reaches SendCmd.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_ReadPeriodicAdvListSize obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Clearing the list also sends an empty parameter list built through an unused writer.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapScan_ClearPeriodicAdvList obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }
       
        /// <summary>
        /// Sends a PHY mask, the parameter id as one byte, and then exactly one value chosen by
        /// that id. The other value fields of obj are not sent.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapInit_setPhyParam obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        // The three PHY flags are cast to bytes and combined by GetInitPhyMask.
                        // The result is written first, before the id.
                        binaryWriter.Write(GetInitPhyMask((Byte)obj.phy1M, (Byte)obj.phy2M, (Byte)obj.phyCoded));
                        binaryWriter.Write((Byte)obj.paramId);

                        // For example, paramId INIT_PHYPARAM_SCAN_WINDOW produces the mask, the
                        // id, and then scanWindow in its declared size. scanInterval and the
                        // connection fields are left out.
                        switch (obj.paramId)
                        {
                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_SCAN_INTERVAL:
                                binaryWriter.Write(obj.scanInterval);
                                break;
                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_SCAN_WINDOW:
                                binaryWriter.Write(obj.scanWindow);
                                break;

                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_CONN_INT_MIN:
                                binaryWriter.Write(obj.minConnectionInterval);
                                break;

                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_CONN_INT_MAX:
                                binaryWriter.Write(obj.maxConnectionInterval);
                                break;

                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_CONN_LATENCY:
                                binaryWriter.Write(obj.connectionLatency);
                                break;

                            case HCICmds.GAP.InitPhyParamId.INIT_PHYPARAM_SUP_TIMEOUT:
                                binaryWriter.Write(obj.supervisionTimeout);
                                break;

                            default:
                                // Any other id throws before SendCmd is reached. The catch below
                                // passes this message to HandleException, so an unsupported id
                                // never produces a packet.
                                throw new ArgumentException("Parameter Id " + obj.paramId + " Is Not Supported.", "paramId");
                        }

                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Sends a two-byte package, phy then paramId, each cast to a byte. Here the PHY is one
        /// field taken as is, not a mask built from separate flags.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapInit_getPhyParam obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write((Byte)obj.phy);
                        binaryWriter.Write((Byte)obj.paramId);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// A connect request sends the peer address type as one byte, the six peer address bytes,
        /// the initiating PHY mask, and the timeout, after the usual address checks.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapInit_connect obj)
        {
            Boolean bRet = true;

            try
            {
                // Check the length and convert the network address
                byte[] peerAddress = devUtils.String2BDA_LSBMSB(obj.peerAddress);
                if (peerAddress == null)
                {
                    // Conversion failure is reported with the original address text, and no packet
                    // is built.
                    bRet = HandleInvalidAddress(obj.peerAddress);
                }
                else if (peerAddress.Length != 6)
                {
                    // Only a six-byte peer address gets past this check.
                    bRet = HandleInvalidAddrLength(obj.peerAddress.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            binaryWriter.Write((Byte)obj.peerAddressType);
                            binaryWriter.Write(peerAddress);
                            // The initiating PHY flags are combined by the same GetInitPhyMask
                            // helper used by setPhyParam.
                            binaryWriter.Write(GetInitPhyMask((Byte)obj.initPhy1M, (Byte)obj.initPhy2M, (Byte)obj.initPhyCoded));
                            binaryWriter.Write(obj.timeout);
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The connect-with-list variant sends only the PHY mask and the timeout, with no peer
        /// address, so no address check is needed.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapInit_connectWl obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(GetInitPhyMask((Byte)obj.initPhy1M, (Byte)obj.initPhy2M, (Byte)obj.initPhyCoded));
                        binaryWriter.Write(obj.timeout);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// This overload passes null as the parameter list, not an empty list. The parameterless
        /// commands in this file use both forms, so SendCmd has to accept either one.
        /// </summary>
        public Boolean Send(HCICmds.GAP.GapInit_cancelConnect obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// An NV read sends nvId and then nvDataLen exactly as set on obj. No data bytes follow,
        /// because the length is the amount requested, not something being sent.
        /// </summary>
        public Boolean Send(HCICmds.UTIL.UTIL_NVRead obj)
        {
            Boolean bRet = true;
            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.nvId);


                        binaryWriter.Write(obj.nvDataLen);

                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// An NV write converts the data text to bytes, sets the length field from the converted
        /// data, and sends id, length and data in that order.
        /// </summary>
        public Boolean Send(HCICmds.UTIL.UTIL_NVWrite obj)
        {
            Boolean bRet = true;

            try
            {
                // Convert the nvData to bytes
                byte[] nvData = devUtils.String2Bytes_LSBMSB(obj.nvData, 16);
                // When the data text cannot be converted, an error box is shown on the main window
                // and false is returned directly. HandleException is not involved, and nothing is
                // sent.
                if (nvData == null)
                {
                    // Show the error caption on to the page
                    String msg = "Invalid NV Data Entry" + Environment.NewLine +
                            "'" + obj.nvData.ToString() + "'" + Environment.NewLine +
                            "Format Is 00:00...." + Environment.NewLine;
                    // The message shows the rejected text along with a hint of the expected
                    // colon-separated format, and moduleName labels the box.
                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                    bRet = false;
                }
                else
                {
                    // The caller's nvDataLen is replaced by the converted length, and obj keeps
                    // this new value after the call. The cast keeps only the low eight bits; for
                    // example, 3 bytes of data write 3.
                    obj.nvDataLen = (Byte)nvData.Length;

                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // The layout is nvId, the one-byte length just computed, and then the
                            // raw data bytes with no further prefix.
                            binaryWriter.Write(obj.nvId);

                            binaryWriter.Write(obj.nvDataLen);
                            binaryWriter.Write(nvData);

                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }
            return bRet;
        }

        /// <summary>
        /// Force boot sends no parameters and passes null to SendCmd.
        /// </summary>
        public Boolean Send(HCICmds.UTIL.UTIL_ForceBoot obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The reset overload without a callback forwards to the callback overload with null, so
        /// both go through one code path.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_Reset obj)
        {
            return Send(obj, null);
        }

        /// <summary>
        /// The reset overload with a callback hands that callback to the three-argument SendCmd,
        /// which is the only place in this file where a callback is passed.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_Reset obj, SendCmdResult callback)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();

                // Reset carries no parameters, so it passes an empty list directly, without
                // creating a writer, together with the callback, which may be null.
                bRet = SendCmd(obj, parametersPKG, callback);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading local supported features has no parameters, so null is passed.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_ReadLocalSupportedFeatures obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the device address has no parameters, so null is passed.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_ReadBdAddr obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading RSSI sends only the connection handle, written in the size of its declared type.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_ReadRSSI obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.connHandle);
                    }
                    // This copy happens after the writer's using block has closed the stream.
                    // MemoryStream.ToArray still returns the written contents after closing, so
                    // the bytes are the same as copying inside the block.
                    parametersPKG.AddRange(memoryStream.ToArray());
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the LE local features sends null parameters, the same as the other commands that
        /// only read.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReadLocalSupportedFeatures obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the white list size sends null parameters.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReadWhiteListSize obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Clearing the white list sends null parameters.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEClearWhiteList obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Adding a white list entry writes the address type as one byte followed by the six
        /// converted address bytes.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEAddDeviceToWhiteList obj)
        {
            Boolean bRet = true;

            try
            {
                // Convert the adrress to bytes
                byte[] whiteAddr = devUtils.String2BDA_LSBMSB(obj.devAddr);
                if (whiteAddr == null)
                {
                    // An address that cannot be converted is reported with its original text, and
                    // no packet is built.
                    bRet = HandleInvalidAddress(obj.devAddr);
                }
                else if (whiteAddr.Length != 6)
                {
                    // Any converted length other than six bytes is rejected through
                    // HandleInvalidAddrLength, and its return value becomes the result.
                    bRet = HandleInvalidAddrLength(whiteAddr.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // Add adrrType
                            binaryWriter.Write((Byte)obj.addrType);
                            binaryWriter.Write(whiteAddr);
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Removing a white list entry checks the address and writes it in the same layout as the
        /// add command.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LERemoveDeviceFromWhiteList obj)
        {
            Boolean bRet = true;

            try
            {
                // Convert the adrress to bytes
                byte[] whiteAddr = devUtils.String2BDA_LSBMSB(obj.devAddr);


                if (whiteAddr == null)
                {
                    bRet = HandleInvalidAddress(obj.devAddr);
                }
                else if (whiteAddr.Length != 6)
                {
                    bRet = HandleInvalidAddrLength(whiteAddr.Length, 6);
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // Add adrrType
                            binaryWriter.Write((Byte)obj.addrType);
                            binaryWriter.Write(whiteAddr);
                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// A connection update writes handle, minimum and maximum interval, latency, timeout, and
        /// minimum and maximum length. These are seven fields, each in its declared size.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEConnectionUpdate obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        binaryWriter.Write(obj.connIntervalMin);
                        binaryWriter.Write(obj.connIntervalMax);
                        binaryWriter.Write(obj.connLatency);
                        binaryWriter.Write(obj.connTimeout);
                        binaryWriter.Write(obj.minimumLength);
                        binaryWriter.Write(obj.maximumLength);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading remote features sends only the connection handle and copies the bytes after the
        /// writer is closed, the same as the RSSI command.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReadRemoteUsedFeatures obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.connHandle);
                    }
                    parametersPKG.AddRange(memoryStream.ToArray());
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The long-term key reply writes the handle and then lets LoadString2Bytes write the key
        /// bytes into the same writer, so the key directly follows the handle.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LELongTermKeyRequestedReply obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);

                        // Convert and write the longTermKey
                        bRet = LoadString2Bytes(binaryWriter, obj.longTermKey, GetVariableName(() => obj.longTermKey), 16);
                        // When LoadString2Bytes reports failure, the method returns false at once
                        // and skips SendCmd. Leaving the using blocks still disposes the writer
                        // and the stream.
                        if (!bRet)
                            return bRet;

                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The negative reply carries only the connection handle.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LELongTermKeyRequestedNegativeReply obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The receiver test sends only the receive channel value.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReceiverTest obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.rxChannel);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The transmitter test converts the test data text first. It then writes channel, length
        /// and data, and sends nothing if the conversion fails.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LETransmitterTest obj)
        {
            Boolean bRet = true;

            try
            {
                // Convert the testData to bytes
                byte[] testData = devUtils.String2Bytes_LSBMSB(obj.testData, 16);
                // A failed conversion shows an error box on the main window and returns false
                // without calling SendCmd or HandleException.
                if (testData == null)
                {
                    // Show the error caption on to the page
                    String msg = "Invalid Message Entry" + Environment.NewLine +
                           "'" + obj.testData.ToString() + "'" + Environment.NewLine +
                           "Format Is 00:00...." + Environment.NewLine;
                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, msg, moduleName);
                    bRet = false;
                }
                else
                {
                    // Create the parameter's package
                    List<byte> parametersPKG = new List<byte>();
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            binaryWriter.Write(obj.txChannel);
                            // testDataLength is taken from obj, not computed from the converted
                            // bytes, so the length field and the number of data bytes can differ.
                            binaryWriter.Write(obj.testDataLength);

                            // An empty conversion result writes nothing after the length field.
                            // Writing an empty array would also add no bytes, so the packet is the
                            // same either way.
                            if (testData.Length != 0)
                            {
                                binaryWriter.Write(testData);
                            }

                            parametersPKG.AddRange(memoryStream.ToArray());
                        }
                    }
                    bRet = SendCmd(obj, parametersPKG);
                }
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Ending a test sends no parameters and passes null.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LETestEnd obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The reply to a remote connection parameter request uses the same seven fields, in the
        /// same order, as the connection update command.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LERemoteConnectionParameterRequestReply obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        binaryWriter.Write(obj.connIntervalMin);
                        binaryWriter.Write(obj.connIntervalMax);
                        binaryWriter.Write(obj.connLatency);
                        binaryWriter.Write(obj.connTimeout);
                        binaryWriter.Write(obj.minimumLength);
                        binaryWriter.Write(obj.maximumLength);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// The negative reply writes the handle and then the status cast to one byte.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LERemoteConnectionParameterRequestNegativeReply obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        binaryWriter.Write((Byte)obj.status);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Setting the data length writes the handle, then the transmit octets, then the transmit
        /// time, each in its declared size.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LESetDataLength obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        binaryWriter.Write(obj.txOctets);
                        binaryWriter.Write(obj.txTime);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Only the resolvable private address timeout is sent, in the size of the rpaTimeout
        /// field.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LESetResolvablePrivateAddressTimeout obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.rpaTimeout);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the maximum data length has no parameters, so null is passed.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReadMaxDataLength obj)
        {
            Boolean bRet = true;

            try
            {
                bRet = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Reading the PHY sends only the connection handle.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LEReadPhy obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Setting the default PHY writes the allPhys value as one byte, then the transmit mask,
        /// then the receive mask.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LESetDefaultPhy obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write((Byte)obj.allPhys);
                        // Both masks come from GetPhyParameterMask, not GetInitPhyMask, and each
                        // takes three flags cast to bytes. The transmit mask must be written
                        // before the receive mask.
                        binaryWriter.Write(GetPhyParameterMask((Byte) obj.txPhy1M, (Byte) obj.txPhy2M, (Byte) obj.txPhyCoded));
                        binaryWriter.Write(GetPhyParameterMask((Byte)obj.rxPhy1M, (Byte)obj.rxPhy2M, (Byte)obj.rxPhyCoded));
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }

        /// <summary>
        /// Setting the PHY per connection adds the handle in front of the default-PHY layout and
        /// adds phyOptions at the end.
        /// </summary>
        public Boolean Send(HCICmds.HCI.HCI_LESetPhy obj)
        {
            Boolean bRet = true;

            try
            {
                // Create the parameter's package
                List<byte> parametersPKG = new List<byte>();
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                    {
                        binaryWriter.Write(obj.handle);
                        binaryWriter.Write((Byte)obj.allPhys);
                        binaryWriter.Write(GetPhyParameterMask((Byte)obj.txPhy1M, (Byte)obj.txPhy2M, (Byte)obj.txPhyCoded));
                        binaryWriter.Write(GetPhyParameterMask((Byte)obj.rxPhy1M, (Byte)obj.rxPhy2M, (Byte)obj.rxPhyCoded));
                        // The cast makes phyOptions exactly two bytes, low byte first, whatever
                        // its declared type. For example, a value of 2 becomes 02 00.
                        binaryWriter.Write((UInt16)obj.phyOptions);
                        parametersPKG.AddRange(memoryStream.ToArray());
                    }
                }
                bRet = SendCmd(obj, parametersPKG);
            }
            catch (Exception e)
            {
                bRet = HandleException(obj.cmdName, e.Message);
            }

            return bRet;
        }
    }
}
