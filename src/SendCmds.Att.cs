/*
 * Turns each L2CAP PSM, ATT and GATT discovery command object into its parameter bytes and passes
 * the object with those bytes to SendCmd. Every method follows one pattern. Fixed-size fields go
 * through a BinaryWriter over a MemoryStream in payload order, and text fields go through
 * LoadString2Bytes on the same writer. The bytes are copied into a list only after all of them are
 * written. A false from LoadString2Bytes ends the method before sending, and any exception becomes
 * the return value via HandleException, so callers only ever see a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;

using HCICmds.L2CAP;
using HCICmds.ATT;
using HCICmds.GATT;

namespace BTool
{
    public partial class SendCmds
    {
        #region Send HCI L2CAP PSM commands

        /// <summary>
        /// Handle L2CAP_RegisterPsm command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_RegisterPsm obj)
        {
            // Starts true and is overwritten by SendCmd's bool, or by HandleException's return
            // value when anything in the try throws.
            bool success = true;

            try
            {
                // Holds the finished parameter bytes; it is filled in one step from the stream, so
                // SendCmd never sees a half-built payload.
                List<Byte> data = new List<Byte>();

                // BinaryWriter writes multi-byte integers little-endian, so a 16-bit field holding
                // 0x0080 becomes the bytes 80 00. Fields appear in the payload exactly in the
                // order of the Write calls, and moving a call moves that field.
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Each Write uses the overload for the field's declared C# type, so the
                    // field's width in the payload follows that type; changing a field's type
                    // changes the payload length and every later offset.
                    _bw.Write(obj.PSM);
                    _bw.Write(obj.MTU);
                    _bw.Write(obj.initialPeerCredits);
                    _bw.Write(obj.peerCreditThreshold);
                    _bw.Write(obj.maxNumChannels);
                    // The enum is cast to Byte, so it takes exactly one byte whatever its
                    // underlying type, and only its low 8 bits are kept.
                    _bw.Write((Byte)obj.verifySecurity);
                    // ToArray copies everything written so far and runs inside the using block,
                    // before the writer and stream are disposed.
                    data.AddRange(ms.ToArray());
                }

                // SendCmd receives the command object together with its payload, and its bool
                // becomes this method's result.
                success = SendCmd(obj, data);
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown: the command name and the exception message go to
                // HandleException, and whatever it returns goes back to the caller.
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle L2CAP_DeregisterPsm command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_DeregisterPsm obj)
        {
            // Same steps as the registration command, but the PSM is the only parameter.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The whole payload is the PSM, in the width of its declared type.
                    _bw.Write(obj.PSM);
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
        /// Handle L2CAP_PsmInfo command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_PsmInfo obj)
        {
            // The payload is identical to the deregistration command, a lone PSM; only the command
            // object passed to SendCmd tells them apart.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.PSM);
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
        /// Handle L2CAP_PsmChannels command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_PsmChannels obj)
        {
            // Again a lone PSM; the three PSM-only commands in this region differ only in the
            // object handed to SendCmd.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.PSM);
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
        /// Handle L2CAP_ChannelInfo command
        /// </summary>
        /// <returns></returns>
        public bool Send(L2CAP_ChannelInfo obj)
        {
            // Selects a channel by its CID rather than a PSM, still as the sole parameter.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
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
        #endregion

        #region Send HCI ATT commands

        /// <summary>
        /// Handle ATT_ErrorRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ErrorRsp obj)
        {
            // Four fixed fields and no text, so the only way to get false before SendCmd is an
            // exception inside the try.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // connHandle leads every ATT and GATT payload in this file; the L2CAP PSM
                    // commands above carry no connection handle.
                    _bw.Write(obj.connHandle);
                    // reqOpcode sits between the connection handle and the attribute handle,
                    // giving the layout connection handle, opcode, handle, error code.
                    _bw.Write(obj.reqOpcode);
                    _bw.Write(obj.handle);
                    // The error code enum is narrowed to a single byte and ends the payload.
                    _bw.Write((Byte)obj.errorCode);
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
        /// Handle ATT_ExchangeMTUReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ExchangeMTUReq obj)
        {
            // Two fixed fields: the connection handle, then the client receive MTU.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // clientRxMTU is written as given; no minimum or maximum is checked before
                    // sending.
                    _bw.Write(obj.clientRxMTU);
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
        /// Handle ATT_ExchangeMTURsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ExchangeMTURsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // serverRxMTU goes in the same position the request uses for the client value.
                    _bw.Write(obj.serverRxMTU);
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
        /// Handle ATT_FindInfoReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_FindInfoReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // startHandle and endHandle are written as given, with no comparison between
                    // them in this method.
                    _bw.Write(obj.startHandle);
                    _bw.Write(obj.endHandle);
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
        /// Handle ATT_FindInfoRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_FindInfoRsp obj)
        {
            // The first command here with a text field: the fixed fields are written first, then
            // LoadString2Bytes appends the converted text to the same writer.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // format becomes one byte ahead of the info bytes.
                    _bw.Write((Byte)obj.format);
                    // LoadString2Bytes writes onto _bw and reports through its bool, which
                    // replaces success; the trailing 0 is the value used by all calls in this file
                    // but one.
                    success = LoadString2Bytes(_bw, obj.info, GetVariableName(() => obj.info), 0);

                    // data is filled only on success, so after a failed conversion it stays empty
                    // rather than holding a partial payload.
                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                // On a failed conversion SendCmd is skipped, and false is returned without
                // anything being sent.
                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_FindByTypeValueReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_FindByTypeValueReq obj)
        {
            // Two text fields back to back; the value is converted only if the type succeeded, so
            // the first failure decides the result.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.startHandle);
                    _bw.Write(obj.endHandle);
                    // type is the one text field converted with 2 as the last argument; every
                    // other LoadString2Bytes call in this file passes 0.
                    success = LoadString2Bytes(_bw, obj.type, GetVariableName(() => obj.type), 2);

                    if (success)
                    {
                        // If value fails after type was already written into the stream, those
                        // bytes are dropped with the stream, because data is never filled.
                        success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                        if (success)
                        {
                            data.AddRange(ms.ToArray());
                        }
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                // An exception during the value conversion, after type succeeded, is caught here,
                // so the result is HandleException's value rather than LoadString2Bytes's.
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_FindByTypeValueRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_FindByTypeValueRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // The handle list arrives as text and is converted as a single block after the
                    // connection handle.
                    success = LoadString2Bytes(_bw, obj.handlesInfo, GetVariableName(() => obj.handlesInfo), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadByTypeReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadByTypeReq obj)
        {
            // Handle range first, then the attribute type as text.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.startHandle);
                    _bw.Write(obj.endHandle);
                    // Unlike the type of FindByTypeValueReq, this type is converted with 0 as the
                    // last argument.
                    success = LoadString2Bytes(_bw, obj.type, GetVariableName(() => obj.type), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadByTypeRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadByTypeRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // length is a fixed field written as given before dataList; it is not derived
                    // from the converted dataList bytes.
                    _bw.Write(obj.length);
                    success = LoadString2Bytes(_bw, obj.dataList, GetVariableName(() => obj.dataList), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadReq obj)
        {
            // Only fixed fields, the connection handle and then the attribute handle, so no text
            // conversion is involved.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.handle);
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
        /// Handle ATT_ReadRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // The value's bytes follow the connection handle directly, with no length
                    // field written here, so the payload's end marks the value's end.
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadBlobReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadBlobReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.handle);
                    // offset follows the handle; apart from it, the payload matches the plain read
                    // request.
                    _bw.Write(obj.offset);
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
        /// Handle ATT_ReadBlobRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadBlobRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // Same shape as the read response; no offset is part of this payload.
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadMultiReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadMultiReq obj)
        {
            // Unlike the other commands, the handle list is not converted as one text block; it is
            // parsed into numbers and written one value at a time.
            bool success = true;

            try
            {
                // The handle list is parsed before any stream is created, and a null result is
                // treated as invalid input in the check that follows.
                UInt16[] handles = devUtils.String2UInt16_LSBMSB(obj.handles, 16);
                if (handles == null)
                {
                    // The rejected text is shown through DisplayInvalidValue, and false is
                    // returned without sending.
                    DisplayInvalidValue(obj.handles);
                    success = false;
                }
                else
                {
                    // The stream and the data list exist only on the parsed branch.
                    List<Byte> data = new List<Byte>();

                    using (MemoryStream ms = new MemoryStream())
                    using (BinaryWriter _bw = new BinaryWriter(ms))
                    {
                        _bw.Write(obj.connHandle);
                        // Handles are written in the order returned, two bytes each,
                        // little-endian. For example, handles 0x0003 and 0x0010 give 03 00 10 00
                        // after the connection handle, and an empty array leaves only the
                        // connection handle.
                        foreach (UInt16 handle in handles)
                        {
                            _bw.Write(handle);
                        }
                        data.AddRange(ms.ToArray());
                    }

                    // SendCmd is reached only when parsing produced an array.
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                // The parse call sits inside the try, so an exception from it is reported here as
                // well.
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadMultiRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadMultiRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // All values are converted as one block; no separators or per-value lengths
                    // are inserted here.
                    success = LoadString2Bytes(_bw, obj.values, GetVariableName(() => obj.values), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadByGrpTypeReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadByGrpTypeReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.startHandle);
                    _bw.Write(obj.endHandle);
                    // Same layout as the read-by-type request, with groupType in place of type.
                    success = LoadString2Bytes(_bw, obj.groupType, GetVariableName(() => obj.groupType), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ReadByGrpTypeRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ReadByGrpTypeRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // Mirrors the read-by-type response: a fixed length, then dataList as text.
                    _bw.Write(obj.length);
                    success = LoadString2Bytes(_bw, obj.dataList, GetVariableName(() => obj.dataList), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_WriteReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_WriteReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // signature and command are each narrowed to one byte and sit between the
                    // connection handle and the attribute handle; swapping these two calls would
                    // swap their meaning in the payload.
                    _bw.Write((Byte)obj.signature);
                    _bw.Write((Byte)obj.command);
                    _bw.Write(obj.handle);
                    // The variable-length value is written last, after every fixed-width field,
                    // which keeps each fixed field at a constant offset from the start of the
                    // payload.
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_WriteRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_WriteRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The write response carries only the connection handle.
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
        /// Handle ATT_PrepareWriteReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_PrepareWriteReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.handle);
                    // The order is handle, offset, then value; the offset is written as given,
                    // with no check against the value's length.
                    _bw.Write(obj.offset);
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_PrepareWriteRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_PrepareWriteRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Byte for byte the same layout as the prepare write request; only the command
                    // object handed to SendCmd differs.
                    _bw.Write(obj.connHandle);
                    _bw.Write(obj.handle);
                    _bw.Write(obj.offset);
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_ExecuteWriteReq command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ExecuteWriteReq obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // flags is narrowed to one byte after the connection handle.
                    _bw.Write((Byte)obj.flags);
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
        /// Handle ATT_ExecuteWriteRsp command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_ExecuteWriteRsp obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Only the connection handle, as in the write response.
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
        /// Handle ATT_HandleValueNotification command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_HandleValueNotification obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // authenticated is narrowed to one byte and sits between the connection handle
                    // and the attribute handle.
                    _bw.Write((Byte)obj.authenticated);
                    _bw.Write(obj.handle);
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_HandleValueIndication command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_HandleValueIndication obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Same layout as the notification; the two differ only in the object passed to
                    // SendCmd.
                    _bw.Write(obj.connHandle);
                    _bw.Write((Byte)obj.authenticated);
                    _bw.Write(obj.handle);
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            return success;
        }

        /// <summary>
        /// Handle ATT_HandleValueConfirmation command
        /// </summary>
        /// <returns></returns>
        public bool Send(ATT_HandleValueConfirmation obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // The confirmation carries the connection handle alone.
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
        #endregion

        #region Send HCI GATT discovery commands

        /// <summary>
        /// Handle GATT_ExchangeMTU command
        /// </summary>
        /// <returns></returns>
        public bool Send(GATT_ExchangeMTU obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // The same two fields as ATT_ExchangeMTUReq, in the same order, sent as the
                    // GATT command.
                    _bw.Write(obj.clientRxMTU);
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
        /// Handle GATT_DiscAllPrimaryServices command
        /// </summary>
        /// <returns></returns>
        public bool Send(GATT_DiscAllPrimaryServices obj)
        {
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    // Only the connection handle; no handle range is written for this discovery.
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
        /// Handle GATT_DiscPrimaryServiceByUUID command
        /// </summary>
        /// <returns></returns>
        public bool Send(GATT_DiscPrimaryServiceByUUID obj)
        {
            // Like the all-services discovery, but with a UUID after the connection handle.
            bool success = true;

            try
            {
                List<Byte> data = new List<Byte>();

                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter _bw = new BinaryWriter(ms))
                {
                    _bw.Write(obj.connHandle);
                    // The UUID value is converted from text with no length check in this method;
                    // its byte count is whatever LoadString2Bytes writes.
                    success = LoadString2Bytes(_bw, obj.value, GetVariableName(() => obj.value), 0);

                    if (success)
                    {
                        data.AddRange(ms.ToArray());
                    }
                }

                if (success)
                {
                    success = SendCmd(obj, data);
                }
            }
            catch (Exception e)
            {
                success = HandleException(obj.cmdName, e.Message);
            }

            // Returns false after a failed conversion, SendCmd's result otherwise, or
            // HandleException's result after an exception.
            return success;
        }
        #endregion
    }
}
