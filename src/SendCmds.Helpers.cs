/*
 * Serializes the parameters of several LE test, RF path and privacy commands, plus user-typed
 * generic and raw messages, into byte payloads and queues them for the transmit thread. Each typed
 * Send overload writes its fields through a BinaryWriter into a MemoryStream and copies the bytes
 * into a list. It passes that list to SendCmd, which reads cmdName and opCodeValue from the
 * command object by reflection, calls devUtils.LoadMsgHeader, and hands the result to TransmitCmd
 * to wrap in a TxDataOut and add to the queue tail. Failure paths show a message box, some also
 * call DisplayMsgCallback, and the Send result becomes false. The remaining helpers pack and
 * unpack 0/1 flag bytes into bit masks.
 */
using HCICmds;
using HCI = HCICmds.HCI;
using MISC = HCICmds.MISC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using GaldaRo;

namespace BTool
{
    public partial class SendCmds
    {
        //***** Globals *****
        //*****
        //***** LE Enhanced Receiver Test Command *****
        public delegate void SendCmdResult(bool result, string cmdName);

        /// <summary>
        /// Payload order is receive channel, PHY, then modulation index. The last two are cast to
        /// byte and add one byte each, while rxChannel adds as many bytes as its field type holds,
        /// little-endian if wider than a byte.
        /// </summary>
        public bool Send(HCI.HCI_LEEnhancedReceiverTest obj)
        {
            // Starts true and is replaced either by SendCmd's result or, on an exception, by the
            // false from HandleException.
            bool bldRc = true;
            try
            {
                //Convert String Parameters To Bytes
                List<byte> aData = new List<byte>();
                // The stream only collects the writer's output; ToArray copies it into aData
                // before both are disposed.
                using (MemoryStream aMS = new MemoryStream())
                {
                    using (BinaryWriter bwData = new BinaryWriter(aMS))
                    {
                        //Load RX_Channel (8)
                        bwData.Write(obj.rxChannel);

                        //Load Phy (8)
                        bwData.Write((byte)obj.phy);

                        //Load Modulation Index (8)
                        bwData.Write((byte)obj.dtmModIndex);

                        //Extend aData
                        aData.AddRange(aMS.ToArray());
                    }
                }

                //Routine To Transmit Command
                bldRc = SendCmd(obj, aData);
            }
            catch (Exception exMain)
            {
                // Exceptions raised while building the payload land here; HandleException reports
                // the command name and message and returns false.
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** LE Enhanced Transmitter Test Command *****
        public bool Send(HCI.HCI_LEEnhancedTransmitterTest obj)
        {
            // Same flow as the receiver test: the result ends as SendCmd's result or as false from
            // HandleException.
            bool bldRc = true;
            try
            {
                //Convert String Parameters To Bytes
                List<byte> aData = new List<byte>();
                using (MemoryStream aMS = new MemoryStream())
                {
                    // Field order is TX channel, test data length, packet pattern, then PHY. Only
                    // dtmPktPattern and txPhy are cast to byte; the first two add bytes according
                    // to their declared types.
                    using (BinaryWriter bwData = new BinaryWriter(aMS))
                    {
                        //Load TX_Channel (8)
                        bwData.Write(obj.txChannel);

                        //Load Test_Data_Length (8)
                        bwData.Write(obj.testDataLength);

                        //Load DTM_Pkt_Pattern (8)
                        bwData.Write((byte)obj.dtmPktPattern);

                        //Load TX_Phy (8)
                        bwData.Write((byte)obj.txPhy);

                        //Extend aData
                        aData.AddRange(aMS.ToArray());
                    }
                }

                //Routine To Transmit Command
                bldRc = SendCmd(obj, aData);
            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** LE Read Tx Power Cmd *****
        public bool Send(HCI.HCI_LEReadTxPower obj)
        {
            // The command has no parameters. Null is passed, and the two-argument SendCmd turns it
            // into an empty list, so only what LoadMsgHeader adds is queued.
            bool bldRc = true;
            try
            {
                //Routine To Transmit Command
                bldRc = SendCmd(obj, null);
            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** LE Read RF Path Compensation *****
        public bool Send(HCI.HCI_LEReadRfPathCompCmd obj)
        {
            // Parameterless like the Tx power read, and it takes the same null-to-empty-list path.
            bool bldRc = true;
            try
            {
                //Routine To Transmit Command
                bldRc = SendCmd(obj, null);
            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** LE Write Rf Path Compensation Cmd *****
        public bool Send(HCI.HCI_LEWriteRfPathCompCmd obj)
        {
            bool bldRc = true;
            try
            {
                //Convert String Parameters To Bytes
                List<byte> aData = new List<byte>();
                using (MemoryStream aMS = new MemoryStream())
                {
                    // Tx compensation precedes Rx compensation. Both are written without casts, so
                    // each adds as many bytes as its field type, little-endian when wider than one
                    // byte.
                    using (BinaryWriter bwData = new BinaryWriter(aMS))
                    {
                        //Load RF Tx Path Compensation Value
                        bwData.Write(obj.rfTxPathComp);

                        //Load RF Rx Path Compensation Value
                        bwData.Write(obj.rfRxPathComp);

                        // No writes follow, so the copy holds exactly the two compensation values.
                        aData.AddRange(aMS.ToArray());
                    }
                }

                //Routine To Transmit Command
                bldRc = SendCmd(obj, aData);
            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** LE Set Privacy Mode Cmd *****
        public bool Send(HCI.HCI_LESetPrivacyMode obj)
        {
            // The address is validated before anything is serialized. A failed parse or a wrong
            // length shows a message and skips SendCmd with bldRc false.
            bool bldRc = true;
            try
            {
                //Convert BDA String To Byte Array
                byte[] aBDA = devUtils.String2BDA_LSBMSB(obj.address);
                // There are two distinct failures. Null means the text could not be parsed, while
                // a wrong length means it parsed but is not 6 bytes; for example, 5 bytes shows
                // 'Invalid Address Length = 5'.
                if (aBDA == null)
                    bldRc = HandleInvalidAddress(obj.address);
                else if (aBDA.Length != 6)
                    bldRc = HandleInvalidAddrLength(aBDA.Length, 6);
                else
                {
                    //Convert String Parameters To Bytes
                    List<byte> aData = new List<byte>();
                    using (MemoryStream aMS = new MemoryStream())
                    {
                        // The payload is 8 bytes: the peer address type byte, the 6 address bytes
                        // in the order the converter returned them, then the privacy mode byte.
                        using (BinaryWriter bwData = new BinaryWriter(aMS))
                        {
                            //Load Peer Address Type
                            bwData.Write((byte)obj.peerAddrType);

                            //Load Peer BD Address (LSB .. MSB)
                            bwData.Write(aBDA);

                            //Load Privacy Mode
                            bwData.Write((byte)obj.privacyMode);

                            //Extend aData
                            aData.AddRange(aMS.ToArray());
                        }
                    }

                    //Routine To Transmit Command
                    bldRc = SendCmd(obj, aData);
                }

            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** MISC_GenericCommand Cmd *****
        public bool Send(MISC.MISC_GenericCommand obj)
        {
            // Two validation stages run before anything is sent: first the opcode text, then the
            // data text. A failure in either leaves bldRc false and skips SendCmd.
            bool bldRc = true;  //Assume OK
            try
            {
                //Convert String Parameters To Bytes
                List<byte> aData = new List<byte>();
                using (MemoryStream aMS = new MemoryStream())
                {
                    // The writer stays open across both stages, but bytes reach it only after both
                    // checks pass.
                    using (BinaryWriter bwData = new BinaryWriter(aMS))
                    {
                        //Get OpCode Value
                        string sOpCodeKey = obj.opCode.ToString();
                        try
                        {
                            // Base-16 parsing accepts an optional "0x" prefix and throws on bad
                            // digits or on values above 0xFFFF. On failure the user is shown the
                            // format, bldRc goes false and nothing is sent.
                            // opCodeValue must be set before SendCmd runs, because SendCmd reads
                            // the opcode back from this field by reflection.
                            obj.opCodeValue = Convert.ToUInt16(sOpCodeKey, 16);
                        }
                        catch (Exception exp)
                        {
                            // A bad opcode is reported in a message box here rather than rethrown,
                            // so the outer catch and HandleException are not reached for it.
                            string exMsg = "Invalid OpCode Entry" + Environment.NewLine +
                                "'" + obj.opCode + "'" + Environment.NewLine +
                                "Format Is 0x0000" + Environment.NewLine +
                                exp.Message + Environment.NewLine;

                            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                            bldRc = false;
                        }

                        // Skips the data stage once the opcode has failed.
                        if (bldRc)
                        {
                            //Check Data Entry
                            byte[] dataBytes = devUtils.String2Bytes_LSBMSB(obj.data, 16);
                            // Null means the data text could not be parsed. A non-null empty array
                            // is accepted: dataLength becomes 0, nothing is written, and the
                            // command goes out with an empty payload list.
                            if (dataBytes == null)
                            {
                                DisplayInvalidData(obj.data);
                                bldRc = false;
                            }
                            else
                            {
                                //Load Data
                                obj.dataLength = (byte)dataBytes.Length;
                                // dataLength was just cast to byte, so lengths above 255 wrap. For
                                // example, 300 data bytes give a dataLength of 44 while all 300
                                // bytes are still written.
                                if (dataBytes.Length > 0)
                                    bwData.Write(dataBytes);

                                //Extend aData
                                aData.AddRange(aMS.ToArray());

                                //Routine To Transmit Command
                                bldRc = SendCmd(obj, aData);
                            }
                        }
                    }
                }
            }
            catch (Exception exMain)
            {
                // Catches failures from stream writing or SendCmd; the inner catch handles only
                // the opcode parse.
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** HCI_RawTxMessage Cmd *****
        public bool Send(MISC.MISC_RawTxMessage obj)
        {
            // Unlike the typed commands, the raw message does not go through SendCmd and no
            // LoadMsgHeader call is made. The user's bytes, after LoadDataBytes, are queued with
            // an opcode taken from inside them.
            bool bldRc = true;  //Assume OK
            try
            {
                bool dataErr = false;
                List<byte> fldData = new List<byte>();
                // fldIndex and dataErr are passed by ref to LoadDataBytes, starting at position 0
                // of an empty list.
                int fldIndex = 0;

                //Check Msg Entry
                byte[] aFrameData = devUtils.String2Bytes_LSBMSB(obj.message, 16);
                // Null means the message text could not be parsed, and nothing is queued.
                if (aFrameData == null)
                {
                    //Display Error
                    string exMsg = "Invalid Message Entry" + Environment.NewLine +
                        "'" + obj.message.ToString() + "'" + Environment.NewLine +
                        "Format Is 00:00...." + Environment.NewLine;

                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                    bldRc = false;
                }
                else
                {
                    // At least 4 parsed bytes are required before the opcode is read from the
                    // loaded list. A 3-byte entry shows 'Raw Tx Message Length = 3' and returns
                    // false.
                    if (aFrameData.Length >= 4)
                    {
                        //Load Data Values
                        dataUtils.LoadDataBytes(ref fldData, ref fldIndex, aFrameData, ref dataErr);
                        // The opcode is built from the list bytes at index 1 and 2 through
                        // SetByte16 with positions 0 and 1. The whole list, those bytes included,
                        // is queued as General with no tag and no callback. bldRc stays true on
                        // this path, because TransmitCmd returns nothing.
                        if (dataErr)
                            bldRc = HandleDataError(obj.cmdName);
                        else
                        {
                            //Get The HCI OpCode For Transmit
                            ushort txOpCode = (ushort)(dataUtils.SetByte16(fldData[1], 0) + dataUtils.SetByte16(fldData[2], 1));

                            //Transmit Msg
                            TransmitCmd(obj.cmdName, txOpCode, fldData, TxDataOut.CmdType.General, null, null);
                        }
                    }
                    else
                    {
                        //Display Error
                        string exMsg = "Raw Tx Message Length = " + aFrameData.Length.ToString("D") + Environment.NewLine +
                            "Length must be greater or equal to " + 4.ToString("D") + Environment.NewLine;

                        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                        bldRc = false;
                    }
                }
            }
            catch (Exception exMain)
            {
                bldRc = HandleException(obj.cmdName, exMain.Message);
            }

            return bldRc;
        }

        //***** Msg Display Helpers *****
        public void DisplayInvalidValue(string value)
        {
            // Public, unlike the other display helpers. It only shows the box and returns nothing,
            // so callers must set their own failure flag.
            string exMsg = "Invalid Value Entry" + Environment.NewLine +
                "Value = " + value + Environment.NewLine +
                "Format: 00:00...." + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
        }

        /// <summary>
        /// Shows the box only; the caller sets bldRc false, as the generic command does.
        /// </summary>
        private void DisplayInvalidData(string data)
        {
            string exMsg = "Invalid Data Entry" + Environment.NewLine +
                "Data = " + data + Environment.NewLine +
                "Format Is 00:00...." + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
        }

        /// <summary>
        /// Notifies DisplayMsgCallback when one is set, shows a message box, then returns false so
        /// callers can assign the result straight to bldRc.
        /// </summary>
        private bool HandleDataError(string cmdName)
        {
            string exMsg = "Data Error Sending Message" + Environment.NewLine + cmdName + Environment.NewLine;
            if (DisplayMsgCallback != null)
                DisplayMsgCallback(SharedAppObjs.MsgType.Error, exMsg);

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
            return false;
        }

        /// <summary>
        /// The catch block of every Send overload in this class calls this. Like HandleDataError,
        /// it notifies DisplayMsgCallback if set, shows the box and returns false.
        /// </summary>
        private bool HandleException(string cmdName, string exceptionMsg)
        {
            string exMsg = "Error Sending Message" + Environment.NewLine + cmdName + Environment.NewLine + exceptionMsg + Environment.NewLine;
            if (DisplayMsgCallback != null)
                DisplayMsgCallback(SharedAppObjs.MsgType.Error, exMsg);

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
            return false;
        }

        /// <summary>
        /// Shows a message box only, without DisplayMsgCallback, and returns false.
        /// </summary>
        private bool HandleInvalidAddress(string address)
        {
            string exMsg = "Invalid Address Value Entry" + Environment.NewLine +
                "'" + address + "'" + Environment.NewLine +
                "Format Is 00:00...." + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
            return false;
        }

        /// <summary>
        /// Both lengths appear in the message; (5, 6) reads 'Invalid Address Length = 5' and
        /// 'Address Length Must Be = 6'. It returns false.
        /// </summary>
        private bool HandleInvalidAddrLength(int invalidLength, int validLength)
        {
            string exMsg = "Invalid Address Length = " + invalidLength.ToString() + Environment.NewLine +
                "Address Length Must Be = " + validLength.ToString() + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
            return false;
        }

        //***** Send String Option *****
        private bool LoadString2Bytes(ref List<byte> data, ref int index, ref bool dataErr, string dataStr, string fieldName, int expectedLen)
        {
            // Appends a parsed field to a List through LoadDataBytes, advancing index. An
            // expectedLen of 0 accepts any parsed length; otherwise the length must match exactly,
            // so expectedLen 16 rejects a 15-byte entry with a message box.
            bool bldRc = true;
            byte[] fldData = devUtils.String2Bytes_LSBMSB(dataStr, 16);

            //Check Data Entry
            if (fldData == null)
            {
                string exMsg = "Invalid " + fieldName + " Entry" + Environment.NewLine +
                    "'" + dataStr + "'" + Environment.NewLine +
                    "Format Is 00:00...." + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                bldRc = false;
            }
            else if ((fldData.Length == expectedLen) || (expectedLen == 0))
                dataUtils.LoadDataBytes(ref data, ref index, fldData, ref dataErr);
            else
            {
                //Display Error Message
                string exMsg = "Invalid " + fieldName + " Length = " + fldData.Length.ToString("D") + Environment.NewLine +
                "Length must be " + expectedLen.ToString("D") + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                bldRc = false;
            }

            // bldRc covers only parse and length failures. A problem raised inside LoadDataBytes
            // comes back through dataErr, which callers must check separately.
            return bldRc;
        }

        private bool LoadString2Bytes(BinaryWriter bwData, string dataStr, string fieldName, int expectedLen)
        {
            // Same checks as the list overload, but an accepted field goes straight into the
            // caller's BinaryWriter, after whatever the caller wrote before.
            bool bldRc = true;
            byte[] fldData = devUtils.String2Bytes_LSBMSB(dataStr, 16);

            //Check Data Entry
            if (fldData == null)
            {
                string exMsg = "Invalid " + fieldName + " Entry" + Environment.NewLine +
                    "'" + dataStr + "'" + Environment.NewLine +
                    "Format Is 00:00...." + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                bldRc = false;
            }
            else if ((fldData.Length == expectedLen) || (expectedLen == 0))
            {
                //Load data
                bwData.Write(fldData);
            }
            else
            {
                //Display Error Message
                string exMsg = "Invalid " + fieldName + " Length = " + fldData.Length.ToString("D") + Environment.NewLine +
                "Length must be " + expectedLen.ToString("D") + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                bldRc = false;
            }

            return bldRc;
        }

        //*****
        public string GetVariableName<T>(Expression<Func<T>> expression)
        {
            // Returns the member name of a lambda such as () => obj.address, which gives
            // "address". A body that is not a plain member access, like () => a + b, fails this
            // cast with InvalidCastException.
            var body = (MemberExpression)expression.Body;
            return body.Member.Name;
        }
        //*****

        private void TransmitCmd(string cmdName, ushort cmdOpCode, List<byte> data, TxDataOut.CmdType cmdType, object tag, SendCmdResult callback)
        {
            //Send HCI Command
            TxDataOut txObj = new TxDataOut
            {
                cmdName = cmdName,
                cmdOpCode = cmdOpCode,
                data = data.ToArray(),
                cmdType = cmdType,    //General, App Download, or System Patch
                tag = tag,            //optional image reference
                callback = callback
            };

            // The TxDataOut holds a copy made by data.ToArray, so later changes to the caller's
            // list do not reach the queued command. Nothing is returned; the optional callback is
            // carried inside the queued object.
            devForm.threadMgr.txDataOut.dataQ.AddQTail(txObj);
        }

        /// <summary>
        /// The convenience overloads funnel into the six-argument SendCmd with PacketType.Command,
        /// varying only the command type, tag or callback.
        /// </summary>
        private bool SendCmd(object obj, List<byte> data, TxDataOut.CmdType cmdType)
        {
            return (SendCmd(obj, data, cmdType, null, PacketType.Command, null));
        }

        private bool SendCmd(object obj, List<byte> data, object tag)
        {
            return (SendCmd(obj, data, TxDataOut.CmdType.General, tag, PacketType.Command, null));
        }

        private bool SendCmd(object obj, List<byte> data, SendCmdResult callback)
        {
            return (SendCmd(obj, data, TxDataOut.CmdType.General, null, PacketType.Command, callback));
        }

        /// <summary>
        /// The only overload that replaces a null data list with an empty one, which is why
        /// parameterless commands call it with null.
        /// </summary>
        private bool SendCmd(object obj, List<byte> data)
        {
            if (data == null)
                data = new List<byte>();

            return (SendCmd(obj, data, TxDataOut.CmdType.General, null, PacketType.Command, null));
        }

        /// <summary>
        /// obj must expose public instance fields cmdName (string) and opCodeValue (ushort).
        /// GetField returns null for a missing field; the resulting exception, like a failed cast
        /// for a wrong field type, is caught below and reported.
        /// </summary>
        private bool SendCmd(object obj, List<byte> data, TxDataOut.CmdType cmdType, object tag, PacketType packetType, SendCmdResult callback)
        {
            bool bldRc = true;
            // Declared outside the try so the catch can name the command. It stays empty if the
            // failure happens before the name is read.
            string cmdName = string.Empty;
            try
            {
                //Get FieldInfo To Retrieve Field Values
                Type objType = obj.GetType();
                cmdName = (string)objType.GetField("cmdName").GetValue(obj);
                ushort cmd = (ushort)objType.GetField("opCodeValue").GetValue(obj);

                // LoadMsgHeader receives data and fldIndex by ref, starting at 0, along with the
                // packet type byte and opcode. When it returns false nothing is queued, and bldRc
                // is left true because only exceptions clear it.
                int fldIndex = 0;
                //Load Message Header
                if (devUtils.LoadMsgHeader(ref data, ref fldIndex, (byte)packetType, cmd))
                {
                    //Pass To Tx Thread
                    TransmitCmd(cmdName, cmd, data, cmdType, tag, callback);
                }
            }
            catch (Exception exp)
            {
                // Reports through both DisplayMsgCallback and a message box. The exception is
                // handled here, so the caller's catch is not reached.
                string exMsg = "Error During SendCmd Operation" + Environment.NewLine + cmdName + Environment.NewLine +
                    exp.Message + Environment.NewLine;

                if (DisplayMsgCallback != null)
                    DisplayMsgCallback(SharedAppObjs.MsgType.Error, exMsg);

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, exMsg, moduleName);
                bldRc = false;
            }

            return bldRc;
        }

        /// <summary>
        /// Only a flag of exactly 1 sets its bit; 0, 2 or any other value leaves it clear. 1M, 2M
        /// and Coded map to 0x01, 0x02 and 0x04, so (1, 0, 1) gives 0x05.
        /// </summary>
        private byte GetInitPhyMask(byte initPhy1M, byte initPhy2M, byte initPhyCoded)
        {
            byte Mask = 0x00;

            //Init 1M PHY Mask
            if (initPhy1M == 1)
                Mask |= 0x01;

            //Init 2M PHY Mask
            if (initPhy2M == 1)
                Mask |= 0x02;

            //Init Coded PHY Mask
            if (initPhyCoded == 1)
                Mask |= 0x04;

            return Mask;
        }

        /// <summary>
        /// There is no 2M input, so bit 0x02 is never set; Coded keeps 0x04, and (1, 1) gives 0x05.
        /// </summary>
        private byte GetScanPrimPhyMask(byte primPhy1M, byte primPhyCoded)
        {
            byte Mask = 0x00;

            //Init 1M PHY Mask
            if (primPhy1M == 1)
                Mask |= 0x01;

            //Init Coded PHY Mask
            if (primPhyCoded == 1)
                Mask |= 0x04;

            return Mask;
        }

        /// <summary>
        /// Channels 37, 38 and 39 map to bits 0x01, 0x02 and 0x04, so all three enabled give 0x07.
        /// </summary>
        private byte GetAdvChannelsMask(byte channel37, byte channel38, byte channel39)
        {
            byte Mask = 0x00;

            //37 Channel Mask
            if (channel37 == 1)
                Mask |= 0x01;

            //38 Channel Mask
            if (channel38 == 1)
                Mask |= 0x02;

            //39 Channel Mask
            if (channel39 == 1)
                Mask |= 0x04;

            return Mask;
        }

        /// <summary>
        /// Same bit layout as GetInitPhyMask; SetPhyParameterMask reverses it.
        /// </summary>
        public byte GetPhyParameterMask(byte phy1M, byte phy2M, byte phyCoded)
        {
            byte Mask = 0x00;

            //Init 1M PHY Mask
            if (phy1M == 1)
                Mask |= 0x01;

            //Init 2M PHY Mask
            if (phy2M == 1)
                Mask |= 0x02;

            //Init Coded PHY Mask
            if (phyCoded == 1)
                Mask |= 0x04;

            return Mask;
        }

        /// <summary>
        /// Each output is reset to 0 before its bit is tested, so stale values never survive, and
        /// bits above 0x04 are ignored. For example, 0x06 yields phy1M 0, phy2M 1 and phyCoded 1.
        /// </summary>
        public void SetPhyParameterMask(byte phyMask, ref byte phy1M, ref byte phy2M, ref byte phyCoded)
        {
            //Get Init 1M PHY
            byte aMask = 0x01;
            phy1M = 0;
            if ((phyMask & aMask) == aMask)
                phy1M = 1;

            //Get Init 2M PHY
            aMask = 0x02;
            phy2M = 0;
            if ((phyMask & aMask) == aMask)
                phy2M = 1;

            //Get Init Coded PHY
            aMask = 0x04;
            phyCoded = 0;
            if ((phyMask & aMask) == aMask)
                phyCoded = 1;
        }        

        /// <summary>
        /// Bit 0x02 is skipped: bonding is 0x01, MITM 0x04 and secure 0x08, so bonding plus secure
        /// gives 0x09.
        /// </summary>
        public byte GetAuthReqMask(byte bonding, byte mitm, byte secure)
        {
            byte Mask = 0x00;

            //Bonding Mask
            if (bonding == 1)
                Mask |= 0x01;

            //MITM Mask
            if (mitm == 1)
                Mask |= 0x04;

            //Secure Mask
            if (secure == 1)
                Mask |= 0x08;

            return Mask;
        }

        /// <summary>
        /// Reverses GetAuthReqMask. 0x0D sets all three outputs to 1, while bit 0x02 and bits above
        /// 0x08 are ignored.
        /// </summary>
        public void SetAuthReqMask(byte authReqMask, ref byte bonding, ref byte mitm, ref byte secure)
        {
            //Get Bonding
            byte aMask = 0x01;
            bonding = 0;
            if ((authReqMask & aMask) == aMask)
                bonding = 1;

            //Get MITM
            aMask = 0x04;
            mitm = 0;
            if ((authReqMask & aMask) == aMask)
                mitm = 1;

            //Get SC
            aMask = 0x08;
            secure = 0;
            if ((authReqMask & aMask) == aMask)
                secure = 1;
        }

        /// <summary>
        /// The seven flags fill bits 0x0001 through 0x0040 in parameter order, leaving the upper
        /// bits clear. Connectable, scannable and legacy together give 0x0013.
        /// </summary>
        public ushort GetAdvEventPropsMask(byte connectable, byte scannable, byte directed, byte hdc, byte legacy, byte anonymous, byte txPower)
        {
            ushort Mask = 0x0000;

            //Connectable Mask
            if (connectable == 1)
                Mask |= 0x0001;

            //Scannable Mask
            if (scannable == 1)
                Mask |= 0x0002;

            //Directed Mask
            if (directed == 1)
                Mask |= 0x0004;

            //HDC Mask
            if (hdc == 1)
                Mask |= 0x0008;

            //Legacy Mask
            if (legacy == 1)
                Mask |= 0x0010;

            //Anonymous Mask
            if (anonymous == 1)
                Mask |= 0x0020;

            //TX Power Mask
            if (txPower == 1)
                Mask |= 0x0040;

            return Mask;
        }

        //*****
        public byte GetPeriodicAdvSyncOptionsMask(byte optionUsePeriodicAdvList, byte optionPeriodicAdvReport)
        {
            // The second flag is inverted: a report flag of 0 sets 0x02. So (1, 1) gives 0x01 and
            // (0, 0) gives 0x02.
            byte Mask = 0x00;

            //Periodic advertiser list use Mask
            if (optionUsePeriodicAdvList == 1)
                Mask |= 0x0001;

            //Disable reports
            if (optionPeriodicAdvReport == 0)
                Mask |= 0x0002;

            return Mask;
        }

        /// <summary>
        /// One bit for each flag in parameter order: the AoA flag sets 0x01 and the CTE-only flag
        /// sets 0x10. All five flags give 0x1F.
        /// </summary>
        public byte GetPeriodicAdvSyncCteTypesMask(byte syncTypeDoNotSyncAoaCte, byte syncTypeDoNotSyncAodCte1us, byte syncTypeDoNotSyncAodCte2us, byte syncTypeNotInUse, byte syncTypeSyncWithCteOnly)
        {
            // As in the other mask builders, only a flag of exactly 1 sets its bit; any other
            // value leaves it clear.
            byte Mask = 0x00;

            //no AoA constant tone extension Mask
            if (syncTypeDoNotSyncAoaCte == 1)
                Mask |= 0x0001;

            //no AoD CTE1us Mask
            if (syncTypeDoNotSyncAodCte1us == 1)
                Mask |= 0x0002;

            //no AoD CTE2us Mask
            if (syncTypeDoNotSyncAodCte2us == 1)
                Mask |= 0x0004;

            //not in use Mask
            if (syncTypeNotInUse == 1)
                Mask |= 0x0008;

            //Sync with CTE only Mask
            if (syncTypeSyncWithCteOnly == 1)
                Mask |= 0x0010;

            return Mask;
        }
        //*****

        //***** Supporting Structures *****
        public struct Element
        {
            public byte[] valueBytes;
        }
    }
}
