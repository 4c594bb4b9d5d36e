/*
 * Each Send overload turns one GAP or GAPBondMgr command object into a byte payload and passes it
 * to SendCmd, returning whether the send went ahead. Most overloads write the fields into a
 * MemoryStream through a BinaryWriter, copy the bytes into a List<byte>, and hand that list and
 * the object to SendCmd. Text fields such as addresses, keys and data are first converted with
 * devUtils or LoadString2Bytes; if a conversion fails, the overload returns false before anything
 * is sent. Any exception in a method is caught and passed to HandleException, and its return value
 * becomes the method's result. The overloads share no state beyond the helpers they call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HCICmds.GAP;

namespace BTool
{
    public partial class SendCmds
    {
        #region ...Public Methods...

        /// <summary>
        /// Sends advertising data as an AD type byte, a length byte and the parsed data bytes.
        /// </summary>
        public bool Send(GAP_UpdateAdvertisingDataBle3 obj)
        {
            bool success = true;
            try
            {
                // The text is parsed with the same conversion and argument as the other hex-style
                // fields here. A null result means the entry could not be parsed.
                byte[] data = devUtils.String2Bytes_LSBMSB(obj.advertData, 16);
                // On a parse failure the user sees the bad text and the expected format. No
                // command is sent, and the method returns false.
                if (data == null)
                {
                    String err = "Invalid Advert Data Entry" + Environment.NewLine + "'" + obj.advertData.ToString() + "'" + Environment.NewLine
                                 + "Format Is  00:00...." + Environment.NewLine;
                    msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Error, err, moduleName);
                    success = false;
                }
                else
                {
                    // The length is taken from the parsed bytes, not from user input, so it always
                    // matches the data written below. The byte cast keeps only the low 8 bits, so
                    // 300 bytes would be stored as 44.
                    obj.dataLen = (byte)data.Length;
                    List<byte> payload = new List<byte>();
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                        {
                            // Order is AD type, length, data. Changing it changes the on-wire
                            // layout.
                            streamWriter.Write((byte)obj.adType);
                            streamWriter.Write(obj.dataLen);
                            streamWriter.Write(data);


                            // The bytes are copied out after every field is written and before the
                            // writer and stream are disposed.
                            payload.AddRange(mStream.ToArray());
                        }
                    }

                    // SendCmd's result becomes the return value, so false here means the send
                    // itself did not go ahead.
                    success = SendCmd(obj, payload);

                }

            }
            catch (Exception e)
            {
                // Any exception thrown while parsing, writing or sending ends up here.
                // HandleException decides the returned value.
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// The command carries no parameters, so SendCmd gets a null payload instead of an empty
        /// list.
        /// </summary>
        public bool Send(GAP_EndDiscoverableBle3 obj)
        {
            bool success = true;
            try
            {
                success = SendCmd(obj, null);

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends a link request made of three one-byte settings followed by the six-byte peer
        /// address.
        /// </summary>
        public bool Send(GAP_EstablishLinkRequestBle3 obj)
        {
            bool success = true;
            try
            {
                // The peer address text is parsed into bytes. It is checked twice: null means it
                // could not be parsed, and any length other than 6 is rejected.
                byte[] bdAddr = devUtils.String2BDA_LSBMSB(obj.peerAddr);
                if (bdAddr == null)
                {
                    // The helper's return value becomes the result, and no payload is built.
                    success = HandleInvalidAddress(obj.peerAddr);
                }
                else if (bdAddr.Length != 6) 
                {
                    success = HandleInvalidAddrLength(bdAddr.Length, 6);
                }
                else
                {
                    List<byte> payload = new List<byte>();
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                        {
                            // The three settings are each cast to a single byte and must come
                            // before the address bytes.
                            streamWriter.Write((byte)obj.highDutyCycle);
                            streamWriter.Write((byte)obj.whiteList);
                            streamWriter.Write((byte)obj.addrTypePeer);
                            streamWriter.Write(bdAddr);


                            payload.AddRange(mStream.ToArray());
                        }
                    }

                    success = SendCmd(obj, payload);

                }

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends the connection handle followed by the disconnect reason as one byte. BinaryWriter
        /// writes multi-byte values little-endian.
        /// </summary>
        public bool Send(GAP_TerminateLinkRequest obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.discReason);


                        payload.AddRange(mStream.ToArray());
                    }
                }

                success = SendCmd(obj, payload);

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Builds the largest payload in this file: the security request fields, then the pairing
        /// request fields. Each text key is converted in place as it is reached. The first
        /// conversion that fails jumps to SendInvalidData, which skips SendCmd, so the method
        /// returns false. Any bytes already written are simply discarded.
        /// </summary>
        public bool Send(GAP_Authenticate obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.secReq_ioCaps);
                        streamWriter.Write((byte)obj.secReq_oobAvailable);
                        // GetVariableName is given a lambda naming the field, and its result goes
                        // to LoadString2Bytes together with the text and a per-field number (16
                        // here). LoadString2Bytes writes straight into streamWriter and returns
                        // false on failure.
                        success = LoadString2Bytes(streamWriter, obj.secReq_oob, GetVariableName(() => obj.secReq_oob), 16);
                        // The goto leaves both using blocks, so the writer and stream are
                        // disposed. It lands past SendCmd with success still false.
                        if (!success) goto SendInvalidData;
                        success = LoadString2Bytes(streamWriter, obj.secReq_oobConfirm, GetVariableName(() => obj.secReq_oobConfirm), 16);
                        if (!success) goto SendInvalidData;
                        streamWriter.Write(obj.secReq_localOobAvailable);
                        success = LoadString2Bytes(streamWriter, obj.secReq_localOob, GetVariableName(() => obj.secReq_localOob), 16);
                        if (!success) goto SendInvalidData;
                        streamWriter.Write(obj.secReq_isSCOnlyMode);
                        streamWriter.Write(obj.secReq_eccKeys_isUsed);
                        // The ECC key fields pass 32 instead of 16 and are written in the order
                        // sK, pK_x, pK_y.
                        success = LoadString2Bytes(streamWriter, obj.secReq_eccKeys_sK, GetVariableName(() => obj.secReq_eccKeys_sK), 32);
                        if (!success) goto SendInvalidData;
                        success = LoadString2Bytes(streamWriter, obj.secReq_eccKeys_pK_x, GetVariableName(() => obj.secReq_eccKeys_pK_x), 32);
                        if (!success) goto SendInvalidData;
                        success = LoadString2Bytes(streamWriter, obj.secReq_eccKeys_pK_y,GetVariableName(() =>obj.secReq_eccKeys_pK_y), 32);
                        if (!success) goto SendInvalidData;
                        // The three security-request auth settings go to GetAuthReqMask, and its
                        // single result is written in their place.
                        streamWriter.Write(GetAuthReqMask((byte)obj.secReq_authReqBonding, (byte)obj.secReq_authReqManInTheMiddle, (byte)obj.secReq_authReqSecureConnections));
                        streamWriter.Write(obj.secReq_maxEncKeySize);
                        streamWriter.Write(obj.secReq_keyDist);
                        // The pairing-request section starts here. It uses its own auth settings
                        // through the same GetAuthReqMask call, separate from the security-request
                        // values above.
                        streamWriter.Write((byte)obj.pairReq_Enable);
                        streamWriter.Write((byte)obj.pairReq_ioCaps);
                        streamWriter.Write((byte)obj.pairReq_oobDataFlag);
                        streamWriter.Write(GetAuthReqMask((byte)obj.pairReq_authReqBonding, (byte)obj.pairReq_authReqManInTheMiddle, (byte)obj.pairReq_authReqSecureConnections));
                        streamWriter.Write(obj.pairReq_maxEncKeySize);
                        streamWriter.Write(obj.pairReq_keyDist);


                        payload.AddRange(mStream.ToArray());
                     }
                }

                success = SendCmd(obj, payload);
                // This is the jump target for every failed key conversion. It sits after SendCmd
                // so that a failure never sends a partial payload.
                SendInvalidData:;

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends the connection handle followed by the passkey bytes. The passkey must convert to
        /// exactly six bytes.
        /// </summary>
        public bool Send(GAP_PasskeyUpdate obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        // The conversion uses DeviceFormUtils.CharRadix instead of the 16 used for
                        // other fields.
                        byte[] passKeyValue = devUtils.String2Bytes_LSBMSB(obj.passKey, DeviceFormUtils.CharRadix);                        ///...binary value ...must be 6
                        // Any result that is not six bytes is refused, and nothing is sent.
                        if (passKeyValue.Length == 6)                                                                ///...valid passcode values are # # # # # #
                        {
                            streamWriter.Write(passKeyValue);                                                        ///...write out binary values which will be number characters
                            payload.AddRange(mStream.ToArray());
                            success = SendCmd(obj, payload);   
                        }
                        else
                        {
                            // This rejection shows no message of its own and simply returns false.
                            success = false;
                        }
                    }
                }
            }
            catch (Exception e)							            ///...throw an error message on exceptions 
            {
                success = HandleException(obj.cmdName, e.Message);  ///...report error and continue on	
            }      
            return success;
        }

        /// <summary>
        /// Sends the connection handle and one auth-requirement byte built by GetAuthReqMask from
        /// the three settings.
        /// </summary>
        public bool Send(GAP_PeripheralSecurityRequest obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write(GetAuthReqMask((byte)obj.authReqBonding, (byte)obj.authReqManInTheMiddle, (byte)obj.authReqSecureConnections));
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends the connection handle, an authenticated flag, the CSRK converted through
        /// LoadString2Bytes, and the sign counter. A failed CSRK conversion skips the send and
        /// returns false.
        /// </summary>
        public bool Send(GAP_Signable obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.authenticated);
                        success = LoadString2Bytes(streamWriter, obj.csrk, GetVariableName(() => obj.csrk), 16);
                        if (!success) goto SendInvalidData;
                        streamWriter.Write(obj.signCounter);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
                SendInvalidData:;
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends bond data: handle, two flags, LTK, DIV, RAND and LTK size, in that order. Either
        /// key conversion failing skips SendCmd and returns false.
        /// </summary>
        public bool Send(GAP_Bond obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.authenticated);
                        streamWriter.Write((byte)obj.secureConnections);
                        success = LoadString2Bytes(streamWriter, obj.secInfo_LTK, GetVariableName(() => obj.secInfo_LTK), 16);
                        if (!success) goto SendInvalidData;
                        streamWriter.Write(obj.secInfo_DIV);
                        // RAND passes 8 to LoadString2Bytes, where the LTK passed 16.
                        success = LoadString2Bytes(streamWriter, obj.secInfo_RAND, GetVariableName(() => obj.secInfo_RAND), 8);
                        if (!success) goto SendInvalidData;
                        streamWriter.Write(obj.secInfo_LTKSize);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
                SendInvalidData:;
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends the connection handle and the reason as one byte.
        /// </summary>
        public bool Send(GAP_TerminateAuth obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.reason);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends the handle followed by the min interval, max interval, latency and timeout, in
        /// that order, with no range checks here.
        /// </summary>
        public bool Send(GAP_UpdateLinkParamReq obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write(obj.intervalMin);
                        streamWriter.Write(obj.intervalMax);
                        streamWriter.Write(obj.connLatency);
                        streamWriter.Write(obj.connTimeout);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// Uses the same layout as GAP_UpdateLinkParamReq, plus a trailing byte for whether the
        /// request is accepted.
        /// </summary>
        public bool Send(GAP_UpdateLinkParamReqReply obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write(obj.intervalMin);
                        streamWriter.Write(obj.intervalMax);
                        streamWriter.Write(obj.connLatency);
                        streamWriter.Write(obj.connTimeout);
                        streamWriter.Write((byte)obj.accepted);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Here the action byte comes before the connection handle, unlike the other handle-based
        /// commands in this file.
        /// </summary>
        public bool Send(GAP_RegisterConnEvent obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.action);
                        streamWriter.Write(obj.connHandle);
                        streamWriter.Write((byte)obj.eventType);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }


        /// <summary>
        /// Sends the parameter ID as one byte followed by the value, written at whatever width its
        /// declared type has.
        /// </summary>
        public bool Send(GAP_Config_SetParameter obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.configParamIDs);
                        streamWriter.Write(obj.paramValue);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Uses the same layout as GAP_Config_SetParameter: the ID byte, then the value.
        /// </summary>
        public bool Send(GAP_SetParamValue obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.paramId);
                        streamWriter.Write(obj.value);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Identical in layout to the GAP_SetParamValue overload. Only the command type passed to
        /// SendCmd differs.
        /// </summary>
        public bool Send(GAP_SetParamValueBle3 obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.paramId);
                        streamWriter.Write(obj.value);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// A read request carries only the one-byte parameter ID.
        /// </summary>
        public bool Send(GAP_GetParamValue obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.paramId);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Same one-byte payload as GAP_GetParamValue, for the Ble3 command type.
        /// </summary>
        public bool Send(GAP_GetParamValueBle3 obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.paramId);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Sends a 16-entry IRK followed by a six-byte address. The address is validated first, but
        /// the IRK is written first in the payload.
        /// </summary>
        public bool Send(GAP_ResolvePrivateAddrBle3 obj)
        {
            bool success = true;

            try
            {
                byte[] bdAddr = devUtils.String2BDA_LSBMSB(obj.addr);
                if (bdAddr == null)
                {
                    success = HandleInvalidAddress(obj.addr);
                }
                else if (bdAddr.Length != 6)
                {
                    success = HandleInvalidAddrLength(bdAddr.Length, 6);
                }
                else
                {
                    List<byte> payload = new List<byte>();
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                        {
                            // An IRK conversion failure jumps to the label inside this else block,
                            // skipping SendCmd and returning false.
                            success = LoadString2Bytes(streamWriter, obj.irk, GetVariableName(() => obj.irk), 16);
                            if (!success) goto SendInvalidData;
                            streamWriter.Write(bdAddr);
                            payload.AddRange(mStream.ToArray());
                        }
                    }
                    success = SendCmd(obj, payload);
                    SendInvalidData:;
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// Follows the same pattern as the advertising data update: parse the text, and on failure
        /// show the format message and return false. Otherwise it sends the AD type, the derived
        /// length and the data.
        /// </summary>
        public bool Send(GAP_SetAdvTokenBle3 obj)
        {
            bool success = true;
            try
            {
                byte[] data = devUtils.String2Bytes_LSBMSB(obj.advData, 16);
                if (data == null)
                {
                    String err = "Invalid ADV Data Value Entry" + Environment.NewLine + "'" + obj.advData.ToString() + "'" + Environment.NewLine
                                 + "Format Is 00:00...." + Environment.NewLine;
                    msgBox.UserMsgBox(GaldaRo.SharedObjects.mainWin, GaldaRo.MsgBox.MsgTypes.Error, err, moduleName);
                    success = false;
                }
                else
                {
                    // The length is derived from the parsed data, so a 3-byte entry gives 3. The
                    // byte cast truncates anything over 255.
                    obj.advDataLen = (byte)data.Length;
                    List<byte> payload = new List<byte>();
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                        {
                            streamWriter.Write((byte)obj.adType);
                            streamWriter.Write(obj.advDataLen);
                            streamWriter.Write(data);


                            payload.AddRange(mStream.ToArray());
                        }
                    }

                    success = SendCmd(obj, payload);

                }

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// Only the AD type byte is needed to identify the token.
        /// </summary>
        public bool Send(GAP_RemoveAdvTokenBle3 obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((byte)obj.adType);

                        payload.AddRange(mStream.ToArray());
                    }
                }

                success = SendCmd(obj, payload);

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// GAP_UpdateAdvTokensBle3 has no additional parameters.
        /// </summary>
        public bool Send(GAP_UpdateAdvTokensBle3 obj)
        {
            bool success = true;
            try
            {
                // A null payload tells SendCmd there are no parameter bytes.
                success = SendCmd(obj, null);

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Writes a two-byte parameter ID, a placeholder length, and a value whose type depends on
        /// the ID. The placeholder is then patched with the number of value bytes actually written.
        /// </summary>
        public bool Send(GAPBondMgr_SetParameter obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        // The ID is cast to UInt16, so it takes two bytes, low byte first.
                        streamWriter.Write((UInt16)obj.paramId);
                        // The stream length right after the ID (2) is where the length placeholder
                        // will sit. That index is reused below to patch the payload.
                        int lenByteLocation = (int)streamWriter.BaseStream.Length;
                        uint length = 0;
                        // obj.length is zeroed and written as the placeholder. Its real value is
                        // put only into the payload copy, never back into obj.
                        obj.length = 0;
                        streamWriter.Write(obj.length);
                        // Each case writes only the value for that parameter. The placeholder's
                        // final value comes from how many bytes follow it.
                        switch (obj.paramId)
                        {
                            case BondParamIds_Writeable.GAPBOND_PAIRING_MODE:
                                streamWriter.Write((byte)obj.pairingMode);
                                break;
                            case BondParamIds_Writeable.GAPBOND_MITM_PROTECTION:
                                streamWriter.Write((byte)obj.mitmEnable);
                                break;
                            case BondParamIds_Writeable.GAPBOND_IO_CAPABILITIES:
                                streamWriter.Write((byte)obj.bondIOCaps);
                                break;
                            case BondParamIds_Writeable.GAPBOND_OOB_ENABLED:
                                streamWriter.Write((byte)obj.oobEnabled);
                                break;
                            case BondParamIds_Writeable.GAPBOND_OOB_DATA:
                                byte[] oobData = devUtils.String2Bytes_LSBMSB(obj.oobData, 16);
                                // When the OOB text does not parse, nothing is written, and the
                                // computed length becomes 0.
                                if (oobData == null) break;
                                streamWriter.Write(oobData);
                                break;
                            case BondParamIds_Writeable.GAPBOND_BONDING_ENABLED:
                                streamWriter.Write((byte)obj.bondingEnabled);
                                break;
                            case BondParamIds_Writeable.GAPBOND_KEY_DIST_LIST:
                                streamWriter.Write(obj.bondKeyDistr);
                                break;
                            case BondParamIds_Writeable.GAPBOND_DEFAULT_PASSCODE:
                                streamWriter.Write(obj.defaultPasscode);
                                break;
                            case BondParamIds_Writeable.GAPBOND_KEYSIZE:
                                streamWriter.Write(obj.keySize);
                                break;
                            case BondParamIds_Writeable.GAPBOND_AUTO_SYNC_WL:
                                streamWriter.Write((byte)obj.autoSyncWl);
                                break;
                            case BondParamIds_Writeable.GAPBOND_BOND_FAIL_ACTION:
                                streamWriter.Write((byte)obj.bondFailureAction);
                                break;
                            // These two IDs carry no value, so the payload ends after the length
                            // byte and the length becomes 0.
                            case BondParamIds_Writeable.GAPBOND_ERASE_ALLBONDS:
                            case BondParamIds_Writeable.GAPBOND_ERASE_LOCAL_INFO:
                                break;
                            case BondParamIds_Writeable.GAPBOND_ERASE_SINGLEBOND:
                                // The single-bond address text uses the same conversion as the
                                // other data fields here. A failed parse writes no bytes.
                                byte[] bdAddr = devUtils.String2Bytes_LSBMSB(obj.eraseSingleBond, 16);
                                if (bdAddr == null) break;
                                streamWriter.Write(bdAddr);
                                break;
                            case BondParamIds_Writeable.GAPBOND_SECURE_CONNECTION:
                                streamWriter.Write((byte)obj.bondSecureCxns);
                                break;
                            case BondParamIds_Writeable.GAPBOND_ECCKEY_REGEN_POLICY:
                                streamWriter.Write(obj.eccKeyRegenPolicy);
                                break;
                            case BondParamIds_Writeable.GAPBOND_GAPBOND_ECC_KEY:
                                byte[] eccKeyValue = devUtils.String2Bytes_LSBMSB(obj.eccKey, 16);
                                if (eccKeyValue == null) break;
                                streamWriter.Write(eccKeyValue);
                                break;
                            case BondParamIds_Writeable.GAPBOND_LRU_BOND_REPLACEMENT:
                                streamWriter.Write((byte)obj.lruBondReplacement);
                                break;
                            // An ID not listed here throws, which reaches the catch below, so
                            // nothing is sent.
                            default:
                                throw new ArgumentException("Parameter Id " + obj.paramId + " Is Not Supported.", "paramId");


                        }
                        payload.AddRange(mStream.ToArray());

                        // Value length is total bytes minus the two ID bytes minus the one length
                        // byte, which treats the length field as one byte. For pairing mode this
                        // gives 4 − 2 − 1 = 1.
                        length = (uint)(payload.Count - lenByteLocation - 1);
                        // A value longer than 255 bytes cannot fit in the length byte, so it
                        // throws instead of truncating.
                        if (length <= 255)
                        {
                            // The patch goes into the list, not the stream, because the stream
                            // bytes have already been copied out.
                            payload[lenByteLocation] = (byte)length;
                        }
                        else
                        {
                            throw new ArgumentException("Length Value " + length.ToString() + " Exceeds A Byte Value.", "length");
                        }

                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// Unlike the non-Ble3 overload, this takes the value as one text field with no per-ID
        /// switch. It parses the text, sets the length from the byte count, and writes the two-byte
        /// ID, length and data.
        /// </summary>
        public bool Send(GAPBondMgr_SetParameterBle3 obj)
        {
            bool success = true;
            try
            {
                byte[] data = devUtils.String2Bytes_LSBMSB(obj.value, 16);
                if (data == null)
                {
                    // DisplayInvalidValue reports the unparsable text. The method then returns
                    // false without building a payload.
                    DisplayInvalidValue(obj.value);
                    success = false;
                }
                else
                {
                    // The byte count is stored on obj as the length, so it stays on the object
                    // after the call.
                    obj.length = (byte)data.Length;
                    List<byte> payload = new List<byte>();
                    using (MemoryStream mStream = new MemoryStream())
                    {
                        using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                        {
                            streamWriter.Write((UInt16)obj.paramId);
                            streamWriter.Write(obj.length);
                            streamWriter.Write(data);


                            payload.AddRange(mStream.ToArray());
                        }
                    }

                    success = SendCmd(obj, payload);

                }

            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }

        /// <summary>
        /// A get request sends only the two-byte parameter ID, in the same UInt16 form used by the
        /// set overloads.
        /// </summary>
        public bool Send(GAPBondMgr_GetParameter obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((UInt16)obj.paramId);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// Identical payload to GAPBondMgr_GetParameter, for the Ble3 command type.
        /// </summary>
        public bool Send(GAPBondMgr_GetParameterBle3 obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write((UInt16)obj.paramId);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                success = SendCmd(obj, payload);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        /// <summary>
        /// The payload is just the connection handle.
        /// </summary>
        public bool Send(GAPBondMgr_Pair obj)
        {
            bool success = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream mStream = new MemoryStream())
                {
                    using (BinaryWriter streamWriter = new BinaryWriter(mStream))
                    {
                        streamWriter.Write(obj.connHandle);
                        payload.AddRange(mStream.ToArray());
                    }
                }
                // This is the only overload here that calls the longer SendCmd form, passing
                // CmdType.General and PacketType.ExtCommand explicitly, with null for the other
                // two arguments.
                success = SendCmd(obj, payload, TxDataOut.CmdType.General, null, HCICmds.PacketType.ExtCommand, null);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }
            return success;
        }
        #endregion


    }
}
