/*
 * Turns typed command objects into little-endian byte payloads and passes each payload, with its
 * command object, to SendCmd. Each Send overload writes the object's fields in a fixed order
 * through a BinaryWriter over a MemoryStream, copies the bytes into a list, then calls SendCmd,
 * passing null as the payload for commands that carry no parameters. Exceptions raised while
 * building or sending are passed to HandleException, and its return value becomes the method's
 * result. The Decrypt, SetBDADDR and L2CAP SendData overloads check their inputs first and skip
 * SendCmd when a check fails. The constructor stores the GUI form, and the SetBDADDR overload
 * later writes a pending address into that form.
 */
using System;
using System.Collections.Generic;

using System.IO;
using HCICmds.HCIExt;
using HCICmds.L2CAP;

namespace BTool
{
    public partial class SendCmds
    {
        // Module Name
        private const string moduleName = "SendCmds";

        // Callback for sending message to Display Form
        public BTool.Forms.DeviceForm.DisplayMsgDelegate DisplayMsgCallback;

        // Form of Devices
        private BTool.Forms.DeviceForm devForm;

        // Message Box
        private GaldaRo.MsgBox msgBox = new GaldaRo.MsgBox();

        // Various helper functions
        private GaldaRo.DataUtils dataUtils = new GaldaRo.DataUtils();

        // Device Form Utils
        private DeviceFormUtils devUtils = new DeviceFormUtils();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="deviceForm">provide access to GUI</param>
        public SendCmds(BTool.Forms.DeviceForm deviceForm)
        {
            // get BTool GUI form
            devForm = deviceForm;
        }

        #region Send HCI Ext Commands

        /// <summary>
        /// Handle SetRxGain command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetRxGainCmd obj)
        {
            // Starts as true and is always overwritten by SendCmd or HandleException, so the
            // initial value is never returned by this path.
            bool success = true;

            // The try covers both building the payload and the SendCmd call, so a failure in
            // either step ends up in HandleException instead of reaching the caller.
            try
            {
                // Holds the finished payload; it is filled from the stream's bytes only after
                // every field has been written.
                List<Byte> data = new List<Byte>();

                // The stream and writer live only as long as one payload; nesting them in using
                // blocks disposes both once the bytes have been copied out.
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The explicit Byte cast puts exactly one byte on the wire whatever the
                    // field's own type; in C#'s default unchecked context a larger value keeps
                    // only its low 8 bits, so 0x1FF would go out as 0xFF.
                    _bw.Write((Byte)obj.rxGain);
                    // ToArray copies everything written so far, so this must come after the last
                    // Write call; a Write placed after it would be lost from the payload.
                    data.AddRange(ms.ToArray());
                }

                // SendCmd receives both the command object and its parameter bytes, and its
                // boolean result is returned unchanged to the caller.
                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                // Only the exception message and the command's name are passed on; the exception
                // object itself is not rethrown.
                success = HandleException(obj.cmdName, e.Message);
            }

            // True only if SendCmd reported success; otherwise it is whatever HandleException
            // returned.
            return success;
        }

        /// <summary>
        /// Handle SetTxPower command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetTxPowerCmd obj)
        {
            // Same single-byte layout as SetRxGain, with the power setting in place of the gain.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Cast to one byte, so the payload is exactly one byte long.
                    _bw.Write((Byte)obj.txPower);
                    data.AddRange(ms.ToArray());
                }

                // A one-byte payload is sent even when txPower is zero; zero is not treated as "no
                // parameter".
                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle OnePktPerEvtCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_OnePktPerEvtCmd obj)
        {
            // Payload is a single control byte.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The control value is narrowed to one byte before writing.
                    _bw.Write((Byte)obj.control);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ClkDivideOnHaltCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ClkDivideOnHaltCmd obj)
        {
            // Same one-byte control layout as OnePktPerEvt.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // One byte is written; any higher bits of control are dropped by the cast.
                    _bw.Write((Byte)obj.control);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle DeclareNvUsageCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_DeclareNvUsageCmd obj)
        {
            // Payload is a single mode byte.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The mode value is narrowed to one byte.
                    _bw.Write((Byte)obj.mode);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle Decrypt command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_DecryptCmd obj)
        {
            // This overload checks its inputs: if key or data fails to load, success becomes false
            // and SendCmd is never called.
            bool success = true;

            try
            {
                // Stays empty unless both key and data load, so a partial payload is never copied
                // out.
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The key goes in first with an expected length of 16, so its bytes come
                    // before the data bytes in the payload; the name from GetVariableName is
                    // handed along with the string.
                    success = LoadString2Bytes(_bw, obj.key, GetVariableName(()=>obj.key), 16);

                    // Short-circuits: if the key failed, the data string is not even parsed.
                    if (success)
                    {
                        // Same length of 16 as the key; the two loads together fill the stream in
                        // key-then-data order.
                        success = LoadString2Bytes(_bw, obj.data,  GetVariableName(() => obj.data), 16);

                        if (success)
                        {
                            // Reached only when both loads succeeded, so the list holds the
                            // complete key-then-data stream.
                            data.AddRange(ms.ToArray());
                        }
                    }
                }

                // Checked again outside the using block because a failed load leaves data empty;
                // this guard stops an empty payload from being sent.
                if (success)
                {
                    // Runs only after both 16-length loads succeeded.
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                // An exception from either load or from SendCmd ends up here; no validation
                // failure above throws on its own path.
                success = HandleException(obj.cmdName, e.Message);
            }

            // False from a failed load is returned directly, without HandleException being called.
            return success;
        }

        /// <summary>
        /// Handle SetLocalSupportedFeatures command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetLocalSupportedFeaturesCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // No cast here, so the bytes written depend on the declared type of
                    // localFeatures; BinaryWriter writes an array in element order and an integer
                    // in little-endian order.
                    _bw.Write(obj.localFeatures);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetFastTxRespTime command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetFastTxRespTimeCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Payload is a single control byte.
                    _bw.Write((Byte)obj.control);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ModemTestTx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ModemTestTxCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Two-field payload: the mode as one byte first, then the channel at its
                    // declared width; the receiver depends on this order.
                    _bw.Write((Byte)obj.cwMode);
                    // Written without a cast, so its size follows the field's declared type.
                    _bw.Write(obj.txRfChannel);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ModemHopTestTx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ModemHopTestTxCmd obj)
        {
            bool success = true;

            try
            {
                // Sends no parameter bytes; null is passed as the payload rather than an empty
                // list.
                success = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ModemTestRx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ModemTestRxCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Only field of the payload, written at its declared width.
                    _bw.Write(obj.rxRfChannel);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle EndModemTest command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_EndModemTestCmd obj)
        {
            bool success = true;

            try
            {
                // A command with no parameters, so the payload argument is null.
                success = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetBDADDR command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetBDADDRCmd obj)
        {
            bool success = true;

            try
            {
                // Parses the address text into bytes; the method name suggests least-significant
                // byte first, and the bytes are written exactly as returned.
                Byte[] bdAddr = devUtils.String2BDA_LSBMSB(obj.bleDevAddr);
                // A null result means the string could not be parsed; nothing is sent and the
                // handler's return value becomes the result.
                if (bdAddr == null)
                {
                    // Receives the original string so the rejected input can be reported as typed.
                    success = HandleInvalidAddress(obj.bleDevAddr);
                }
                else if (bdAddr.Length != 6)
                {
                    // The parsed address must be exactly 6 bytes; a 5-byte result, for example,
                    // calls the handler with 5 and 6 and nothing is sent.
                    success = HandleInvalidAddrLength(bdAddr.Length, 6);
                }
                else
                {
                    List<Byte> data = new List<Byte>();

                    using(MemoryStream ms = new MemoryStream())
                    using (BinaryWriter _bw = new BinaryWriter(ms))
                    {
                        // Writes the raw 6-byte array; BinaryWriter adds no length prefix for a
                        // byte array, so the payload is exactly 6 bytes.
                        _bw.Write(bdAddr);
                        data.AddRange(ms.ToArray());
                    }

                    // The form's temporary config starts as the current config, so fields other
                    // than the address carry over.
                    devForm.tmpDevInfoCfg = devForm.devInfoCfg;
                    // The new address is stored in upper case before the command is sent, so "0a"
                    // is recorded as "0A"; this happens even if SendCmd later fails.
                    devForm.tmpDevInfoCfg.bdAddressStr = obj.bleDevAddr.ToUpper();
                    // send command
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                // Also catches a null bleDevAddr, because a ToUpper call on null throws here.
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetSCA command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetSCACmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Written at the declared width of sca; no narrowing cast is applied.
                    _bw.Write(obj.sca);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetFreqTune command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetFreqTuneCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The tuning setting is narrowed to a single byte.
                    _bw.Write((Byte)obj.setFreqTune);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SaveFreqTune command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SaveFreqTuneCmd obj)
        {
            bool success = true;

            try
            {
                // No parameters, so null is passed as the payload.
                success = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetMaxDtmTxPower command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetMaxDtmTxPowerCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Same one-byte power layout as SetTxPower, but a different command object.
                    _bw.Write((Byte)obj.txPower);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle MapPmIoPort command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_MapPmIoPortCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Port as one byte, then the pin at its declared width; order matters to the
                    // receiver.
                    _bw.Write((Byte)obj.pmIoPort);
                    _bw.Write(obj.pmIoPortPin);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle DisconnectImmed command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_DisconnectImmedCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The connection handle is the whole payload; if it is a 16-bit value, handle
                    // 0x0001 goes out as 01 00 because BinaryWriter writes little-endian.
                    _bw.Write(obj.connHandle);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle PacketErrorRate command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_PacketErrorRateCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Handle first, then the test command byte; swapping them would change how the
                    // receiver reads the bytes.
                    _bw.Write(obj.connHandle);
                    // The sub-command is narrowed to one byte.
                    _bw.Write((Byte)obj.perTestCommand);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ExtendRfRange command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ExtendRfRangeCmd obj)
        {
            bool success = true;

            try
            {
                // No parameters; null is passed as the payload.
                success = SendCmd(obj, null);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle HaltDuringRf command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_HaltDuringRfCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Single mode byte payload.
                    _bw.Write((Byte)obj.mode);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetPeripheralLatencyOverrideCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetPeripheralLatencyOverrideCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Single control byte payload, narrowed by the cast.
                    _bw.Write((Byte)obj.control);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle BuildRevision command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_BuildRevisionCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Mode as one byte, followed by the user revision number at its declared
                    // width.
                    _bw.Write((Byte)obj.mode);
                    _bw.Write(obj.userRevNum);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle DelaySleep command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_DelaySleepCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The delay is written uncast, so its size and little-endian order follow its
                    // declared type.
                    _bw.Write(obj.delay);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ResetSystem command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ResetSystemCmd obj)
        {
            // Delegates with no callback, so both ResetSystem overloads build the same payload.
            return Send(obj, null);
        }

        /// <summary>
        /// Handle ResetSystem command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_ResetSystemCmd obj, SendCmdResult callback)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The reset type is narrowed to one byte and is the only payload field.
                    _bw.Write((Byte)obj.type);
                    data.AddRange(ms.ToArray());
                }

                // The only overload here that uses the three-argument SendCmd, passing the
                // caller's callback (possibly null) along with the payload.
                success = SendCmd(obj, data, callback);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle Overlapped command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_OverlappedProcessingCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Single mode byte payload.
                    _bw.Write((Byte)obj.mode);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle Numcomplpktslimit command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_NumComplPktsLimitCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The limit goes first at its declared width, then the flush flag as one byte.
                    _bw.Write(obj.limit);
                    // The flag is narrowed to one byte after the limit.
                    _bw.Write((Byte)obj.flushOnEvent);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetMaxDataLengthCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetMaxDataLengthCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Four fields in fixed order: tx octets, tx time, rx octets, rx time, each at
                    // its declared width and little-endian.
                    _bw.Write(obj.txOctets);
                    _bw.Write(obj.txTime);
                    _bw.Write(obj.rxOctets);
                    _bw.Write(obj.rxTime);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetDtmTxPktCntCmd command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetDtmTxPktCntCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The cast fixes this field at two bytes little-endian: a count of 1000
                    // (0x03E8) is written as E8 03, and a value above 65535 keeps only its low 16
                    // bits.
                    _bw.Write((UInt16)obj.txPacketCount);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle EnhancedModemTestTx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_EnhancedModemTestTxCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The command and PHY setting are one byte each, then the channel; this layout
                    // differs from the older ModemTestTx, which has no PHY byte.
                    _bw.Write((Byte)obj.modemTestTxCommand);
                    _bw.Write((Byte)obj.modemRfSetupPhyParameter);
                    _bw.Write(obj.rfChannel);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle EnhancedModemHopTestTx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_EnhancedModemHopTestTxCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Payload length first at its declared width, then the pattern and PHY as one
                    // byte each.
                    _bw.Write(obj.payloadLength);
                    _bw.Write((Byte)obj.dtmPacketPattern);
                    _bw.Write((Byte)obj.modemRfSetupPhyParameter);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle EnhancedModemTestRx command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_EnhancedModemTestRxCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // PHY as one byte before the channel, so the channel does not start at the
                    // first byte of the payload.
                    _bw.Write((Byte)obj.modemRfSetupPhyParameter);
                    _bw.Write(obj.rfChannel);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetTxPowerDbm command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetTxPowerDbmCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Power is split across two fields: dBm at its declared width, then a one-byte
                    // fraction.
                    _bw.Write(obj.dBm);
                    _bw.Write((Byte)obj.fraction);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle SetMaxDtmTxPowerDbm command
        /// </summary>
        /// <returns></returns>
        public bool Send(HCIExt_SetMaxDtmTxPowerDbmCmd obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Same dBm-plus-fraction layout as SetTxPowerDbm.
                    _bw.Write(obj.dBm);
                    _bw.Write((Byte)obj.fraction);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }
        #endregion

        #region Send HCI L2CAP commands

        /// <summary>
        /// Handle L2CAP_DisconnectReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_DisconnectReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The channel ID is the whole payload, written little-endian at its declared
                    // width.
                    _bw.Write(obj.CID);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_InfoReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_InfoReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Handle first, then the info type as a fixed two-byte value.
                    _bw.Write(obj.connHandle);
                    // The cast makes the info type two bytes whatever its declared type, so 0x0002
                    // goes out as 02 00.
                    _bw.Write((UInt16)obj.infoType);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_ConnParamUpdateReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_ConnParamUpdateReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Five fields in this exact order: handle, minimum interval, maximum interval,
                    // peripheral latency, timeout multiplier; changing the order changes the
                    // payload.
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.intervalMin);
                    _bw.Write(obj.intervalMax);
                    _bw.Write(obj.peripheralLatency);
                    _bw.Write(obj.timeoutMultiplier);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_ConnectReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_ConnectReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Handle, then the local PSM, then the peer PSM, each at its declared width.
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.PSM);
                    _bw.Write(obj.peerPSM);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_ConnectRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_ConnectRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Handle, then the identifier at its declared width, then the result as two
                    // bytes.
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.id);
                    // The result is forced to two bytes by the cast, so its width stays fixed
                    // whatever type connectResult has.
                    _bw.Write((UInt16)obj.connectResult);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_FlowCtrlCredit command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_FlowCtrlCredit obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The channel ID goes before the credit count; both are written uncast.
                    _bw.Write(obj.CID);
                    _bw.Write(obj.peerCredits);
                    data.AddRange(ms.ToArray());
                }

                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_SendData command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_SendData obj)
        {
            bool success = true;

            try
            {
                // Filled only if the SDU string loads, so the CID bytes written earlier are
                // discarded on failure.
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The CID is written before the SDU is checked, so on a bad SDU those bytes
                    // stay in the stream but never reach data.
                    _bw.Write(obj.CID);
                    // Passes 0 as the length argument, where Decrypt passes 16; the SDU bytes are
                    // appended after the CID.
                    success = LoadString2Bytes(_bw, obj.SDU, GetVariableName(() => obj.SDU), 0);

                    // Copies the CID and SDU bytes together only when the load succeeded.
                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                // Prevents sending an empty payload when the SDU failed to load.
                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                // Exceptions from writing the CID, loading the SDU, or SendCmd all end up here.
                success = HandleException(obj.cmdName, e.Message);
            }

            // False from a failed SDU load is returned without HandleException being called.
            return success;
        }
        #endregion
    }
}
