/*
 * Turns GAP, bond-manager, security-manager, advertising and scanning command objects into
 * parameter byte lists and passes each list to SendCmd. Every Send overload follows one pattern:
 * it writes the object's fields in wire order through a BinaryWriter over a MemoryStream, copies
 * the stream into a List<byte>, then calls SendCmd. Address fields first go through
 * devUtils.String2BDA_LSBMSB and must yield exactly 6 bytes. Hex-string fields go through
 * LoadString2Bytes, and each step runs only if the one before it succeeded. Any exception is
 * caught and turned into the return value by HandleException, so callers get a bool rather than an
 * exception.
 */
using System;
using System.Collections.Generic;

using System.IO;

namespace BTool
{
    /// <summary>
    /// The SendCmds class in part of the extended Bluetooth HCI commands.
    /// </summary>
    /// 
    public partial class SendCmds
    {
        #region ---------Public APIs to Send one BLE Extened HCI Command -----------------------

        /// <summary>
        /// Sends a 6-byte peer address followed by one address-type byte. The address is validated
        /// before any bytes are written. An invalid address sends nothing, and the return value is
        /// whatever HandleInvalidAddress or HandleInvalidAddrLength reports.
        /// </summary>
        public bool Send(HCICmds.GAP.GAPBondMgr_FindAddr obj)
        {
            bool retStatus = true;

            try
            {
                // A null result means the string could not be parsed. A non-null result of any
                // length other than 6 is rejected on the next branch with both the actual length
                // and the expected length, so a 5-byte parse reports (5, 6).
                byte[] addr = devUtils.String2BDA_LSBMSB(obj.address);
                if (addr == null)
                {
                    retStatus = HandleInvalidAddress(obj.address);
                }
                else if (addr.Length != 6)
                {
                    retStatus = HandleInvalidAddrLength(addr.Length, 6);
                }
                else
                {
                    List<byte> parameters = new List<byte>();

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter bw = new BinaryWriter(ms))
                    {
                        // The address goes first and the type byte after it, giving 7 bytes in
                        // all. GAP_SetPrivacyMode below writes its type before its address, so the
                        // two layouts cannot share code without reordering.
                        bw.Write(addr);
                        bw.Write((byte)obj.peerAddressType);

                        parameters.AddRange(ms.ToArray());
                    }

                    // This overload gives SendCmd the command type, packet type and the two null
                    // arguments explicitly, unlike the two-argument SendCmd calls used by most of
                    // the other methods here.
                    retStatus = SendCmd(obj, parameters, TxDataOut.CmdType.General, null, HCICmds.PacketType.ExtCommand, null);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the connection handle, a status byte and the passcode, in that order. Nothing is
        /// range-checked here, so the passcode goes out as given, with the width of its declared
        /// type.
        /// </summary>
        public bool Send(HCICmds.GAP.GAPBondMgr_PasscodeRsp obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.connHandle);
                    bw.Write((byte)obj.status);
                    // BinaryWriter writes multi-byte integers least significant byte first, so a
                    // numeric passcode appears on the wire in little-endian order.
                    bw.Write(obj.passcode);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters, TxDataOut.CmdType.General, null, HCICmds.PacketType.ExtCommand, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the connection handle followed by the setParam value cast to a single byte.
        /// </summary>
        public bool Send(HCICmds.GAP.GAPBondMgr_ServiceChangeInd obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.connHandle);
                    bw.Write((byte)obj.setParam);

                    parameters.AddRange(ms.ToArray());
                }

                // Only the command object and the parameters go to SendCmd. Everything else about
                // how the packet is framed is left to SendCmd.
                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// This command carries no parameters.
        /// </summary>
        public bool Send(HCICmds.GAP.SM_RegisterTask obj)
        {
            bool retStatus = true;

            try
            {
                // A null parameter list is passed here, not an empty list.
                // GAPBondMgr_SCGetLocalOOBParameters passes an empty list instead, so SendCmd sees
                // the two cases as different inputs.
                retStatus = SendCmd(obj, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        public bool Send(HCICmds.GAP.SM_GetEccKeys obj)
        {
            bool retStatus = true;

            try
            {
                retStatus = SendCmd(obj, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends three key strings converted to bytes: the private key, then the two public-key
        /// parts, each with an expected length of 32. If any conversion fails, the method stops and
        /// returns that failure without sending.
        /// </summary>
        public bool Send(HCICmds.GAP.SM_GetDHKey obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // GetVariableName receives a lambda that points at the field, so
                    // LoadString2Bytes can be given the field's name alongside its value and
                    // length.
                    retStatus = LoadString2Bytes(bw, obj.privateKey, GetVariableName(() => obj.privateKey), 32);

                    if (retStatus)
                    {
                        retStatus = LoadString2Bytes(bw, obj.publicKey1, GetVariableName(() => obj.publicKey1), 32);
                    }

                    if (retStatus)
                    {
                        retStatus = LoadString2Bytes(bw, obj.publicKey2, GetVariableName(() => obj.publicKey2), 32);
                    }

                    // The stream is copied only when all three conversions succeeded, so a partly
                    // written stream is never sent.
                    if (retStatus)
                    {
                        parameters.AddRange(ms.ToArray());
                    }
                }

                // The failure from a conversion is returned as it is. SendCmd is not called, so no
                // half-built command reaches the device.
                if (retStatus)
                {
                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends a public key with expected length 32 followed by OOB data with expected length 16.
        /// The conversions are chained in the same way as SM_GetDHKey.
        /// </summary>
        public bool Send(HCICmds.GAP.SM_GetScConfirmOob obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    retStatus = LoadString2Bytes(bw, obj.publicKey, GetVariableName(() => obj.publicKey), 32);

                    if (retStatus)
                    {
                        // This runs only when the public key loaded, so a bad public key prevents
                        // the OOB string from being parsed at all.
                        retStatus = LoadString2Bytes(bw, obj.oob, GetVariableName(() => obj.oob), 16);
                    }

                    if (retStatus)
                    {
                        parameters.AddRange(ms.ToArray());
                    }
                }

                if (retStatus)
                {
                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// This command has no fields to write. The writer is created but never used, so the
        /// parameter list stays empty.
        /// </summary>
        public bool Send(HCICmds.GAP.GAPBondMgr_SCGetLocalOOBParameters obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // ms is empty at this point, so this adds zero bytes and SendCmd receives an
                    // empty, non-null list.
                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends three 16-length strings in the order confirm, random, OOBDataFlag. Each conversion
        /// runs only after the previous one succeeded, and the first failure ends the method
        /// without sending anything.
        /// </summary>
        public bool Send(HCICmds.GAP.GAPBondMgr_SCSetRemoteOOBParameters obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    retStatus = LoadString2Bytes(bw, obj.confirm, GetVariableName(() => obj.confirm), 16);

                    if (retStatus)
                    {
                        retStatus = LoadString2Bytes(bw, obj.random, GetVariableName(() => obj.random), 16);
                    }

                    if (retStatus)
                    {
                        retStatus = LoadString2Bytes(bw, obj.OOBDataFlag, GetVariableName(() => obj.OOBDataFlag), 16);
                    }

                    if (retStatus)
                    {
                        parameters.AddRange(ms.ToArray());
                    }
                }

                if (retStatus)
                {
                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the peer address type, the 6-byte peer address and the privacy mode byte, 8 bytes
        /// in all. The address is validated first, the same way as in GAPBondMgr_FindAddr.
        /// </summary>
        public bool Send(HCICmds.GAP.GAP_SetPrivacyMode obj)
        {
            bool retStatus = true;

            try
            {
                byte[] addr = devUtils.String2BDA_LSBMSB(obj.address);
                if (addr == null)
                {
                    retStatus = HandleInvalidAddress(obj.address);
                }
                else if (addr.Length != 6)
                {
                    retStatus = HandleInvalidAddrLength(addr.Length, 6);
                }
                else
                {
                    List<byte> parameters = new List<byte>();

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter bw = new BinaryWriter(ms))
                    {
                        // The type byte comes before the address here. GAPBondMgr_FindAddr uses
                        // the opposite order.
                        bw.Write((byte)obj.peerAddrType);
                        bw.Write(addr);
                        bw.Write((byte)obj.privacyMode);

                        parameters.AddRange(ms.ToArray());
                    }

                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Builds the full advertising-set creation record. The fields are written in order:
        /// properties mask, 3-byte minimum interval, 3-byte maximum interval, channel mask, peer
        /// address type, 6-byte peer address, filter policy, TX power, primary PHY, secondary PHY
        /// and SID. A bad peer address sends nothing.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_create obj)
        {
            bool retStatus = true;

            try
            {
                byte[] addr = devUtils.String2BDA_LSBMSB(obj.peerAddress);
                if (addr == null)
                {
                    retStatus = HandleInvalidAddress(obj.peerAddress);
                }
                else if (addr.Length != 6)
                {
                    retStatus = HandleInvalidAddrLength(addr.Length, 6);
                }
                else
                {
                    List<byte> parameters = new List<byte>();

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter bw = new BinaryWriter(ms))
                    {
                        // The seven property options are cast to bytes and combined by
                        // GetAdvEventPropsMask. Its result is written with the width of whatever
                        // type that helper returns.
                        bw.Write(GetAdvEventPropsMask((byte)obj.propConnectable, (byte)obj.propScannable,
                                      (byte)obj.propDirected, (byte)obj.propHdc, (byte)obj.propLegacy,
                                      (byte)obj.propAnonymous, (byte)obj.propTxPower));

                        // GetByte32 is asked for indices 0, 1 and 2 in that order, so each
                        // interval takes exactly three bytes on the wire and any fourth byte of
                        // the value is not sent.
                        for (int i = 0; i < 3; i++)
                        {
                            bw.Write(dataUtils.GetByte32(obj.intervalMin, (byte)i));
                        }

                        for (int i = 0; i < 3; i++)
                        {
                            bw.Write(dataUtils.GetByte32(obj.intervalMax, (byte)i));
                        }

                        // The three channel options are combined into one mask by
                        // GetAdvChannelsMask rather than sent as separate bytes.
                        bw.Write(GetAdvChannelsMask((byte)obj.channel37, (byte)obj.channel38, (byte)obj.channel39));
                        bw.Write((byte)obj.peerAddrTypes);
                        // These are the validated 6 bytes, written raw with no length prefix.
                        bw.Write(addr);
                        bw.Write((byte)obj.filterPolicy);
                        bw.Write(obj.txPower);
                        bw.Write((byte)obj.primaryPhy);
                        bw.Write((byte)obj.secondaryPhy);
                        bw.Write(obj.sid);

                        parameters.AddRange(ms.ToArray());
                    }

                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the advertising-set handle, the enable-option byte and the maximum duration or
        /// event count, in that order.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_enable obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    bw.Write((byte)obj.enableOptions);
                    // durationMaxEvent is written with the width of its declared type, least
                    // significant byte first.
                    bw.Write(obj.durationMaxEvent);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends only the handle of the advertising set.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_disable obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Like GapAdv_disable, this sends only the handle. The two methods differ only in the
        /// command object passed to SendCmd.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_destroy obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }


        /// <summary>
        /// Sends the set handle, a parameter-id byte and then only the one value that the id
        /// selects. For example, GAP_ADV_PARAM_TX_POWER gives handle, id, txPower. An id without a
        /// case throws, the catch reports it and nothing is sent.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_setParam obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    // The id is written before the switch, so it always precedes the value that
                    // the switch appends.
                    bw.Write((byte)obj.paramId);

                    // Each case writes its value in the same encoding GapAdv_create uses for that
                    // field, such as a 3-byte interval or a combined mask, so a parameter changed
                    // here matches what create sent.
                    switch(obj.paramId)
                    {
                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PROPS:
                            bw.Write(GetAdvEventPropsMask((byte)obj.propConnectable, (byte)obj.propScannable,
                                          (byte)obj.propDirected, (byte)obj.propHdc, (byte)obj.propLegacy,
                                          (byte)obj.propAnonymous, (byte)obj.propTxPower));
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PRIMARY_INTERVAL_MIN:
                            for (int i = 0; i < 3; i++)
                            {
                                bw.Write(dataUtils.GetByte32(obj.intervalMin, (byte)i));
                            }
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PRIMARY_INTERVAL_MAX:
                            for (int i = 0; i < 3; i++)
                            {
                                bw.Write(dataUtils.GetByte32(obj.intervalMax, (byte)i));
                            }
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PRIMARY_CHANNEL_MAP:
                            bw.Write(GetAdvChannelsMask((byte)obj.channel37, (byte)obj.channel38, (byte)obj.channel39));
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PEER_ADDRESS_TYPE:
                            bw.Write((byte)obj.peerAddressType);
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PEER_ADDRESS:
                            // When the address is invalid, retStatus is set false and nothing is
                            // sent.
                            byte[] addr = devUtils.String2BDA_LSBMSB(obj.peerAddress);
                            if (addr == null)
                            {
                                retStatus = HandleInvalidAddress(obj.peerAddress);
                            }
                            else if (addr.Length != 6)
                            {
                                retStatus = HandleInvalidAddrLength(addr.Length, 6);
                            }
                            else
                            {
                                bw.Write(addr);
                            }
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_FILTER_POLICY:
                            bw.Write((byte)obj.filterPolicy);
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_TX_POWER:
                            bw.Write(obj.txPower);
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_PRIMARY_PHY:
                            bw.Write((byte)obj.primaryPhy);
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_SECONDARY_PHY:
                            bw.Write((byte)obj.secondaryPhy);
                            break;

                        case HCICmds.GAP.AdvParamId.GAP_ADV_PARAM_SID:
                            bw.Write(obj.sid);
                            break;

                        default:
                            // The throw leaves the try block before SendCmd is reached.
                            // HandleException then receives the message naming the unsupported id.
                            throw new ArgumentException("Parameter Id " + obj.paramId.ToString() + " Is Not Supported.", "paramId");
                    }

                    // This runs even when the peer-address case was rejected. In that case the
                    // list holds only the handle and id, and the check below keeps it from being
                    // sent.
                    parameters.AddRange(ms.ToArray());
                }

                // Only the peer-address case can set retStatus to a non-true value inside the
                // switch. This guard is what stops that case from sending.
                if (retStatus)
                {
                    retStatus = SendCmd(obj, parameters);
                }
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }


        /// <summary>
        /// Sends only the handle and the parameter id. No value follows, unlike GapAdv_setParam.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_getParam obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    bw.Write((byte)obj.paramId);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }


        /// <summary>
        /// Sends the handle, the data-type byte, the length field and the data bytes. The explicit
        /// SendCmd argument list is used here as well.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_loadData obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    bw.Write((byte)obj.advDataType);
                    // The length field is taken from obj.dataLength as given. It is not computed
                    // from the number of bytes advData yields below.
                    bw.Write(obj.dataLength);
                    // The data string is converted by String2Bytes_LSBMSB with 16 as its second
                    // argument, and the resulting bytes are written as they come back.
                    byte[] advData = devUtils.String2Bytes_LSBMSB(obj.advData, 16);
                    // When the conversion returns null, the data bytes are left out, but the
                    // handle, type and length are still sent.
                    if(advData != null)
                    {
                        bw.Write(advData);
                    }
                     
                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters, TxDataOut.CmdType.General, null, HCICmds.PacketType.ExtCommand, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Builds a 16-bit event mask from six enable options and sends it after the handle. For
        /// example, enabling only scanReqReceived and advEnd gives 1 | 64 = 65, written as bytes
        /// 0x41, 0x00.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_setEventMask obj)
        {
            bool retStatus = true;

            try
            {
                // The mask starts at 0, so any option that is not Enable leaves its bit clear. The
                // values 4 and 8 are not set by any option here.
                UInt16 eventMask = 0;

                if (obj.scanReqReceived == HCICmds.EnableDisable.Enable)
                {
                    eventMask |= 1;
                }

                if(obj.advSetTerminated == HCICmds.EnableDisable.Enable)
                {
                    eventMask |= 2;
                }

                if(obj.advStartAfterEnable == HCICmds.EnableDisable.Enable)
                {
                    // The bit values jump from 2 to 16, which skips two bit positions.
                    eventMask |= 16;
                }

                if(obj.advStart == HCICmds.EnableDisable.Enable)
                {
                    eventMask |= 32;
                }

                if (obj.advEnd == HCICmds.EnableDisable.Enable)
                {
                    eventMask |= 64;
                }

                if (obj.advEndAfterDisable == HCICmds.EnableDisable.Enable)
                {
                    eventMask |= 128;
                }

                List<byte> parameters = new List<byte>();
                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    // eventMask is a UInt16, so BinaryWriter writes exactly two bytes with the low
                    // byte first.
                    bw.Write(eventMask);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters, TxDataOut.CmdType.General, null, HCICmds.PacketType.ExtCommand, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the handle, the minimum interval, the maximum interval and the properties, in that
        /// order. Each is written with the width of its declared type.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_SetPeriodicAdvParams obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    bw.Write(obj.IntervalMin);
                    bw.Write(obj.IntervalMax);
                    bw.Write(obj.Properties);
   
                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the handle, an operation byte, the payload length and the converted data bytes.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_setPeriodicAdvData obj)
        {
            bool retStatus = true;

            try
            {
                // The data is converted before the stream is opened. No null check follows, so a
                // null result makes the Write below throw ArgumentNullException, which the catch
                // reports.
                byte[] advData = devUtils.String2Bytes_LSBMSB(obj.Data, 16);

                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.handle);
                    bw.Write((byte)obj.Operation);
                    bw.Write(obj.PayloadLength);
                    // The bytes are written raw. PayloadLength above is taken from the object, not
                    // from advData.Length.
                    bw.Write(advData);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }


        /// <summary>
        /// Sends the enable value followed by the handle.
        /// </summary>
        public bool Send(HCICmds.GAP.GapAdv_SetPeriodicAdvEnable obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // Here the enable value comes before the handle, which is the reverse of the
                    // handle-first order used by the other advertising commands.
                    bw.Write(obj.Enable);
                    bw.Write(obj.handle);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the period, the duration and the maximum number of records, in that order, each
        /// with the width of its declared type and least significant byte first.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_enable obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.period);
                    bw.Write(obj.duration);
                    bw.Write(obj.maxNumRecords);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// This command has no parameters, so SendCmd is given null.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_disable obj)
        {
            bool retStatus = true;

            try
            {
                retStatus = SendCmd(obj, null);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the primary PHY mask, the scan type, the interval and the window.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_setPhyParams obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The 1M and Coded options are combined into one mask by GetScanPrimPhyMask.
                    // GapScan_setParam uses the same helper for SCAN_PARAM_PRIM_PHYS.
                    bw.Write(GetScanPrimPhyMask((byte)obj.primPhy1M, (byte)obj.primPhyCoded));
                    bw.Write((byte)obj.scanType);
                    bw.Write(obj.interval);
                    bw.Write(obj.window);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends a single byte that selects the primary PHY whose parameters are being requested.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_getPhyParams obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();

                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write((byte)obj.primPhy);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the scan parameter id followed by the one value that the id selects. An id without
        /// a case throws, the catch reports it and nothing is sent.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_setParam obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write((byte)obj.scanParamId);

                    // None of these cases validates its value, so every case writes what the
                    // object holds, and none can stop the send once the switch finishes.
                    switch (obj.scanParamId)
                    {
                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_RPT_FIELDS:
                            bw.Write(obj.advReportFields);
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_PRIM_PHYS:
                            bw.Write(GetScanPrimPhyMask((byte)obj.primPhy1M, (byte)obj.primPhyCoded));
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_FLT_POLICY:
                            bw.Write((byte)obj.filterPolicy);
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_FLT_PDU_TYPE:
                            bw.Write(obj.pduTypeFilter);
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_FLT_MIN_RSSI:
                            bw.Write(obj.minimumRssi);
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_FLT_DISC_MODE:
                            bw.Write((byte)obj.filterDiscMode);
                            break;

                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_FLT_DUP:
                            bw.Write((byte)obj.duplicateFilter);
                            break;

                        // This case appends nothing, so only the id byte is sent for this
                        // parameter.
                        case HCICmds.GAP.ScanParamId.SCAN_PARAM_NUM_ADV_RPT_READ_ONLY:
                            break;

                        // Reaching this case skips SendCmd entirely, because the exception leaves
                        // the try block before the send.
                        default:
                            throw new ArgumentException("Scan Parameter Id " + obj.scanParamId.ToString() + " Is Not Supported.", "scanParamId");
                    }

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }


        /// <summary>
        /// Sends only the scan parameter id byte, with no value.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_getParam obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write((byte)obj.scanParamId);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends the event mask as given. Unlike GapAdv_setEventMask, no bits are assembled from
        /// separate options here.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_setEventMask obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    // The number of bytes depends on the declared type of obj.eventMask, written
                    // least significant byte first.
                    bw.Write(obj.eventMask);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }

        /// <summary>
        /// Sends only the report index, with the width of its declared type.
        /// </summary>
        public bool Send(HCICmds.GAP.GapScan_getAdvReport obj)
        {
            bool retStatus = true;

            try
            {
                List<byte> parameters = new List<byte>();
                using (System.IO.MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    bw.Write(obj.reportIndex);

                    parameters.AddRange(ms.ToArray());
                }

                retStatus = SendCmd(obj, parameters);
            }
            catch (Exception ex)
            {
                retStatus = HandleException(obj.cmdName, ex.Message);
            }

            return retStatus;
        }
        #endregion ---------- Public APIs to Send one BLE Extened HCI Command -------------
    }
}
