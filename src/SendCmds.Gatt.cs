/*
 * Builds the byte payload for each GATT and GAP command object and hands it to SendCmd, returning
 * whether the command went out. Every Send overload follows one pattern: write the object's fields
 * in a fixed order with a BinaryWriter over a MemoryStream, copy the bytes into a List<byte>, then
 * call SendCmd. String fields such as UUIDs, values, keys and addresses are parsed by
 * LoadString2Bytes or devUtils helpers, and a failed parse returns false before SendCmd runs. Any
 * exception is passed to HandleException, whose result becomes the return value. Shorter overloads
 * delegate to longer ones with CmdType.General and a null callback. The two GAP device-init
 * commands also record the chosen profile role in devForm.devInfoCfg before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GaldaRo;
using HCICmds.GAP;
using HCICmds.GATT;
using HCICmds;
namespace BTool
{
    public partial class SendCmds
    {
        /// <summary>
        /// Sends a GATT_FindIncludedServices command.
        /// </summary>
        /// <param name="obj">GATT_FindIncludedServices object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_FindIncludedServices obj)
        {
            bool rc = true;
            // Exceptions from the writer, the ToArray copy or SendCmd all land in the catch below,
            // so this method reports failure through its return value instead of throwing.
            try
            {
                // SendCmd takes a List<byte>, so the stream's bytes are copied into this list once
                // every field has been written.
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Fields go in the order connection handle, start handle, end handle.
                    // BinaryWriter writes each in its declared width with the least significant
                    // byte first, so a ushort field holding 0x0010 becomes the bytes 10 00.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.startHandle);
                    swpayload.Write(obj.endHandle);
                    // ToArray copies everything written so far into the list before the using
                    // blocks dispose the writer and stream.
                    payload.AddRange(spayload.ToArray());
                }
                // SendCmd's result becomes this method's result; this two-argument form passes no
                // command type, attribute handle or callback.
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                // HandleException receives the command name and exception message, and its return
                // value replaces rc.
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_DiscAllChars command.
        /// </summary>
        /// <param name="obj">GATT_DiscAllChars object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_DiscAllChars obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Same three-field layout as GATT_FindIncludedServices: connection handle,
                    // then the start and end of the handle range to search.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.startHandle);
                    swpayload.Write(obj.endHandle);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_DiscCharsByUUID command.
        /// </summary>
        /// <param name="obj">GATT_DiscCharsByUUID object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_DiscCharsByUUID obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.startHandle);
                    swpayload.Write(obj.endHandle);
                    // LoadString2Bytes appends the bytes parsed from the type string after the
                    // handle range. It also takes a name that GetVariableName derives from the
                    // lambda, plus a final 0 argument. Its bool result decides whether building
                    // continues.
                    rc = LoadString2Bytes(swpayload, obj.type, GetVariableName(() => obj.type), 0);
                    if (!rc)
                    {
                        // Returning from inside the using blocks still disposes the writer and
                        // stream, but SendCmd is skipped, so a type string that cannot be parsed
                        // yields false and nothing is sent.
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_DiscAllCharDescs command.
        /// </summary>
        /// <param name="obj">GATT_DiscAllCharDescs object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_DiscAllCharDescs obj)
        {
            // Forwards TxDataOut.CmdType.General, so both overloads build the same payload and
            // differ only in the command type handed to SendCmd.
            return Send(obj, TxDataOut.CmdType.General);
        }
        /// <summary>
        /// Lets callers choose the TxDataOut.CmdType that SendCmd receives; the payload is still
        /// connection handle, start handle, end handle.
        /// </summary>
        public bool Send(GATT_DiscAllCharDescs obj, TxDataOut.CmdType cmdType)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.startHandle);
                    swpayload.Write(obj.endHandle);
                    payload.AddRange(spayload.ToArray());
                }
                // cmdType is passed through unchanged; this is the only difference from the
                // GATT_DiscAllChars method.
                rc = SendCmd(obj, payload, cmdType);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a Read Char Value command.
        /// </summary>
        /// <param name="obj">GATT_ReadCharValue object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadCharValue obj)
        {
            // Short form uses CmdType.General and a null callback.
            return Send(obj, TxDataOut.CmdType.General,null);
        }
        /// <summary>
        /// Lets callers pick the command type and supply a SendCmdResult callback; the short form
        /// passes null here.
        /// </summary>
        public bool Send(GATT_ReadCharValue obj, TxDataOut.CmdType cmdType, SendCmdResult callback)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Payload is the connection handle followed by the attribute handle to read,
                    // with no offset.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    payload.AddRange(spayload.ToArray());
                }
                // Unlike the two-argument calls, this SendCmd form also receives the attribute
                // handle separately from the payload, plus PacketType.Command and the callback.
                rc = SendCmd(obj, payload, cmdType, obj.handle, PacketType.Command, callback);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReadUsingCharUUID command.
        /// </summary>
        /// <param name="obj">GATT_ReadUsingCharUUID object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadUsingCharUUID obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Layout matches GATT_DiscCharsByUUID: connection handle, handle range, then
                    // the UUID bytes appended by LoadString2Bytes.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.startHandle);
                    swpayload.Write(obj.endHandle);
                    rc = LoadString2Bytes(swpayload, obj.type, GetVariableName(() => obj.type), 0);
                    if (!rc)
                    {
                        // A type string that cannot be parsed ends the method with false before
                        // SendCmd.
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReadLongCharValue command.
        /// </summary>
        /// <param name="obj">GATT_ReadLongCharValue object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadLongCharValue obj)
        {
            // Short form uses CmdType.General and a null callback, just as the GATT_ReadCharValue
            // short form does.
            return Send(obj, TxDataOut.CmdType.General,null);
        }
        public bool Send(GATT_ReadLongCharValue obj, TxDataOut.CmdType cmdType, SendCmdResult callback)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    // The offset follows the attribute handle, so the payload is the
                    // GATT_ReadCharValue payload plus the offset field.
                    swpayload.Write(obj.offset);
                    payload.AddRange(spayload.ToArray());
                }
                // Same extended SendCmd call as GATT_ReadCharValue: the attribute handle,
                // PacketType.Command and the callback are forwarded.
                rc = SendCmd(obj, payload, cmdType, obj.handle, PacketType.Command, callback);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReadMultiCharValues command.
        /// </summary>
        /// <param name="obj">GATT_ReadMultiCharValues object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadMultiCharValues obj)
        {
            bool rc = true;
            try
            {
                // Parses the handle list string into UInt16 values, passing 16 as the second
                // argument. The error messages below show the expected input, two or more handles
                // separated by semicolons, such as "0x0001;0x0002".
                UInt16[] handles = devUtils.String2UInt16_LSBMSB(obj.handles, 16);
                // At least two handles are required to send. A null result and a list with fewer
                // than two handles each get their own error message below.
                if (handles != null && handles.Length > 1)
                {
                    List<byte> payload = new List<byte>();
                    using (MemoryStream spayload = new MemoryStream())
                    using (BinaryWriter swpayload = new BinaryWriter(spayload))
                    {
                        swpayload.Write(obj.connHandle);
                        // Each UInt16 adds two bytes, least significant first, so N handles add 2N
                        // bytes after the connection handle; two handles give four bytes.
                        for (uint i = 0; i < handles.Length; i++)
                        {
                            swpayload.Write(handles[i]);
                        }
                        payload.AddRange(spayload.ToArray());
                    }
                    rc = SendCmd(obj, payload);
                }
                else if (handles == null)
                {
                    // A null result means the string could not be parsed at all. The user sees the
                    // expected format and the method returns false without sending.
                    string handleMsg = "Invalid Characteristic Value Handle(s)"
                        + System.Environment.NewLine
                        + "Format: 0x0001;0x0002"
                        + System.Environment.NewLine;
                    // The message box is shown over SharedObjects.mainWin with moduleName passed
                    // alongside the text.
                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, handleMsg, moduleName);
                    rc = false;
                }
                else if (handles.Length < 2)
                {
                    // Reached when parsing succeeded but yielded fewer than two handles, for
                    // example a lone "0x0001". The user sees an error and the method returns false
                    // without sending.
                    string handleMsg = "Need More Than One Characteristic Value Handle"
                        + System.Environment.NewLine
                        + "Format: 0x0001;0x0002"
                        + System.Environment.NewLine;
                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, handleMsg, moduleName);
                    rc = false;
                }
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_WriteNoRsp command.
        /// </summary>
        /// <param name="obj">GATT_WriteNoRsp object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_WriteNoRsp obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Payload is the connection handle, the attribute handle, then the value
                    // bytes, with no offset field.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    // A value string that cannot be parsed makes LoadString2Bytes return false,
                    // and the early return below skips SendCmd.
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_SignedWriteNoRsp command.
        /// </summary>
        /// <param name="obj">GATT_SignedWriteNoRsp object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_SignedWriteNoRsp obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // The payload has exactly the same shape as GATT_WriteNoRsp; only the command
                    // object given to SendCmd differs.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a Write Char Value command.
        /// </summary>
        /// <param name="obj">GATT_WriteCharValue object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_WriteCharValue obj)
        {
            // Short form passes a null callback.
            return Send(obj,null);
        }
        public bool Send(GATT_WriteCharValue obj, SendCmdResult callback)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    // Value bytes follow the connection and attribute handles; a parse failure
                    // returns false before SendCmd.
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                // The command type is fixed to General here, while the attribute handle and the
                // caller's callback are forwarded with PacketType.Command.
                rc = SendCmd(obj, payload, TxDataOut.CmdType.General, obj.handle, PacketType.Command, callback);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a Write Long Char Value command.
        /// </summary>
        /// <param name="obj">GATT_WriteLongCharValue object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_WriteLongCharValue obj)
        {
            // Short form passes a null callback.
            return Send(obj,null);
        }
        public bool Send(GATT_WriteLongCharValue obj,SendCmdResult callback)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    // The offset sits between the attribute handle and the value bytes, unlike
                    // GATT_WriteCharValue, which has no offset.
                    swpayload.Write(obj.offset);
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                // Same extended SendCmd call as GATT_WriteCharValue: General command type,
                // attribute handle, PacketType.Command and callback.
                rc = SendCmd(obj, payload, TxDataOut.CmdType.General,obj.handle, PacketType.Command, callback);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReliableWrites command.
        /// </summary>
        /// <param name="obj">GATT_ReliableWrites object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReliableWrites obj)
        {
            bool rc = true;
            try
            {
                // Counts above 5 are refused with a message before any value is parsed. This keeps
                // the loops below within the five slots of elem.
                if (obj.numRequests > 5)
                {
                    string invalidCountMsg = "Invalid Value Entry " + "'" + obj.numRequests.ToString() + "'"
                            + System.Environment.NewLine
                            + "Valid Range Is 1 to " + 5.ToString() + System.Environment.NewLine;
                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, invalidCountMsg, moduleName);
                    rc = false;
                }
                else
                {
                    int totalBytes = 0;
                    // Holds the parsed value bytes of each request between the parsing pass and
                    // the writing pass, one slot per allowed request.
                    Element[] elem = new Element[5];
                    if (obj.numRequests > 0)
                    {
                        // The first pass parses every element's value before any byte is written,
                        // so one bad value cancels the whole command rather than sending a partial
                        // list.
                        for (int element = 0; element < obj.numRequests; element++)
                        {
                            totalBytes += sizeof(byte);
                            totalBytes += sizeof(ushort);
                            totalBytes += sizeof(ushort);
                            // Each element's value string is parsed with 16 as the second
                            // argument; a null result marks it invalid.
                            elem[element].valueBytes = devUtils.String2Bytes_LSBMSB(obj.writeElement[element].value, 16);
                            if (elem[element].valueBytes == null)
                            {
                                // Shows the offending string, and the break stops at the first bad
                                // element, so later elements are never parsed.
                                DisplayInvalidValue(obj.writeElement[element].value);
                                rc = false;
                                break;
                            }
                            else
                            {
                                totalBytes += elem[element].valueBytes.Length;
                            }
                        }
                    }
                    // Leaves with false before the payload is built when any value failed to
                    // parse.
                    if (!rc)
                    {
                        return rc;
                    }
                    List<byte> payload = new List<byte>();
                    using (MemoryStream spayload = new MemoryStream())
                    using (BinaryWriter swpayload = new BinaryWriter(spayload))
                    {
                        swpayload.Write(obj.connHandle);
                        // The request count follows the connection handle. With a count of 0 both
                        // loops are skipped, so only these two fields are sent.
                        swpayload.Write(obj.numRequests);
                        if (obj.numRequests > 0)
                        {
                            for (int element = 0; element < obj.numRequests; element++)
                            {
                                // The parsed length is stored back into the caller's write
                                // element, so after sending, obj.writeElement carries the length
                                // that went out.
                                obj.writeElement[element].valueLen = (byte)elem[element].valueBytes.Length;
                                // Each element is written as length, attribute handle, offset,
                                // then the value bytes. For example, an element with a 2-byte
                                // value writes 02, its handle, its offset, then those two bytes.
                                swpayload.Write(obj.writeElement[element].valueLen);
                                swpayload.Write(obj.writeElement[element].handle);
                                swpayload.Write(obj.writeElement[element].offset);
                                // A zero-length value adds only the length, handle and offset
                                // fields.
                                if (obj.writeElement[element].valueLen > 0)
                                {
                                    swpayload.Write(elem[element].valueBytes);
                                }
                            }
                        }
                        payload.AddRange(spayload.ToArray());
                    }
                    rc = SendCmd(obj, payload);
                }
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReadCharDesc command.
        /// </summary>
        /// <param name="obj">GATT_ReadCharDesc object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadCharDesc obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    payload.AddRange(spayload.ToArray());
                }
                // This SendCmd form takes the attribute handle as an extra argument but no command
                // type or callback.
                rc = SendCmd(obj, payload, obj.handle);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_ReadLongCharDesc command.
        /// </summary>
        /// <param name="obj">GATT_ReadLongCharDesc object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_ReadLongCharDesc obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Payload is the connection handle, the descriptor handle and the read offset.
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    swpayload.Write(obj.offset);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a Write Char Desc command.
        /// </summary>
        /// <param name="obj">GATT_WriteCharDesc object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_WriteCharDesc obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    // The payload holds the connection handle, the descriptor's attribute handle
                    // and the value.
                    swpayload.Write(obj.handle);
                    // A value string that cannot be parsed returns false here before SendCmd.
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                // The command type is given explicitly as General, with no handle or callback.
                rc = SendCmd(obj, payload, TxDataOut.CmdType.General);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a Write Long Char Desc command.
        /// </summary>
        /// <param name="obj">GATT_WriteLongCharDesc object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_WriteLongCharDesc obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    swpayload.Write(obj.handle);
                    // Same field order as GATT_WriteLongCharValue: connection handle, attribute
                    // handle, offset, value bytes.
                    swpayload.Write(obj.offset);
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_Notification command.
        /// </summary>
        /// <param name="obj">GATT_Notification object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_Notification obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    // The authenticated setting is cast to a single byte and placed between the
                    // connection handle and the attribute handle.
                    swpayload.Write((byte)obj.authenticated);
                    swpayload.Write(obj.handle);
                    // The value bytes end the payload; a parse failure returns false before
                    // SendCmd.
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_Indication command.
        /// </summary>
        /// <param name="obj">GATT_Indication object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_Indication obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(obj.connHandle);
                    // Same layout as GATT_Notification: connection handle, one authenticated byte,
                    // attribute handle, value bytes.
                    swpayload.Write((byte)obj.authenticated);
                    swpayload.Write(obj.handle);
                    rc = LoadString2Bytes(swpayload, obj.value, GetVariableName(() => obj.value), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_AddService command.
        /// </summary>
        /// <param name="obj">GATT_AddService object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_AddService obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // The uuid is cast to UInt16, so it always takes exactly two bytes, least
                    // significant first; 0x1234 becomes 34 12. No connection handle is part of
                    // this payload.
                    swpayload.Write((UInt16)obj.uuid);
                    swpayload.Write(obj.numAttrs);
                    swpayload.Write(obj.encKeySize);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_DelService command.
        /// </summary>
        /// <param name="obj">GATT_DelService object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_DelService obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Only the service handle is sent, with no connection handle.
                    swpayload.Write(obj.handle);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GATT_AddAttribute command.
        /// </summary>
        /// <param name="obj">GATT_AddAttribute object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GATT_AddAttribute obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();

                // Each enabled option sets its own bit: read 0x01, write 0x02, authenRead 0x04,
                // authenWrite 0x08, authorRead 0x10, authorWrite 0x20, encryptRead 0x40,
                // encryptWrite 0x80. Enabling read, write and encryptRead gives 0x01|0x02|0x40 =
                // 0x43.
                byte permissions = 0;
                if (obj.read == EnableDisable.Enable)
                {
                    permissions |= 0x01;
                }
                if (obj.write == EnableDisable.Enable)
                {
                    permissions |= 0x02;
                }
                if (obj.authenRead == EnableDisable.Enable)
                {
                    permissions |= 0x04;
                }
                if (obj.authenWrite == EnableDisable.Enable)
                {
                    permissions |= 0x08;
                }
                if (obj.authorRead == EnableDisable.Enable)
                {
                    permissions |= 0x10;
                }
                if (obj.authorWrite == EnableDisable.Enable)
                {
                    permissions |= 0x20;
                }
                if (obj.encryptRead == EnableDisable.Enable)
                {
                    permissions |= 0x40;
                }
                if (obj.encryptWrite == EnableDisable.Enable)
                {
                    permissions |= 0x80;
                }

                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // The uuid bytes come first; a uuid string that cannot be parsed returns false
                    // before the permissions byte is written or anything is sent.
                    rc = LoadString2Bytes(swpayload, obj.uuid, GetVariableName(() => obj.uuid), 0);
                    if (!rc)
                    {
                        return rc;
                    }
                    swpayload.Write(permissions);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;

        }
        /// <summary>
        /// Sends a GAP_DeviceInit command.
        /// </summary>
        /// <param name="obj">GAP_DeviceInit object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_DeviceInit obj)
        {
            bool rc = true;
            try
            {
                // Role bits are summed: broadcaster 0x01, observer 0x02, peripheral 0x04, central
                // 0x08. Each bit is added at most once, so the sum equals a bitwise OR; peripheral
                // plus central gives 0x0C.
                byte profileRole = 0;
                if (obj.broadcasterProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x01;
                }
                if (obj.observerProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x02;
                }
                if (obj.peripheralProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x04;
                }
                if (obj.centralProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x08;
                }
                // The random address string is parsed into bytes. A null result and a length other
                // than 6 are each reported by their own handler, whose return value becomes rc,
                // and nothing is sent.
                byte[] bdaddr = devUtils.String2BDA_LSBMSB(obj.randomAddr);
                if (bdaddr == null)
                {
                    rc = HandleInvalidAddress(obj.randomAddr);
                }
                else if (bdaddr.Length != 6)
                {
                    rc = HandleInvalidAddrLength(bdaddr.Length, 6);
                }
                else
                {
                    List<byte> payload = new List<byte>();
                    using (MemoryStream spayload = new MemoryStream())
                    using (BinaryWriter swpayload = new BinaryWriter(spayload))
                    {
                        // Payload is the role byte, the address mode as one byte, then the six
                        // address bytes.
                        swpayload.Write(profileRole);
                        swpayload.Write((byte)obj.addrMode);
                        swpayload.Write(bdaddr);
                        payload.AddRange(spayload.ToArray());
                    }
                    // The current devInfoCfg is stored in tmpDevInfoCfg before its profileRole is
                    // overwritten. Both steps run before SendCmd, so the new role is recorded even
                    // when sending then fails.
                    devForm.tmpDevInfoCfg = devForm.devInfoCfg;
                    devForm.devInfoCfg.profileRole = profileRole;
                    rc = SendCmd(obj, payload);
                }
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GAP_DeviceInitBle3 command.
        /// </summary>
        /// <param name="obj">GAP_DeviceInitBle3 object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_DeviceInitBle3 obj)
        {
            bool rc = true;
            try
            {
                // Same role encoding as GAP_DeviceInit: broadcaster 0x01, observer 0x02,
                // peripheral 0x04, central 0x08, summed.
                byte profileRole = 0;
                if (obj.broadcasterProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x01;
                }
                if (obj.observerProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x02;
                }
                if (obj.peripheralProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x04;
                }
                if (obj.centralProfileRole == EnableDisable.Enable)
                {
                    profileRole += 0x08;
                }

                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    swpayload.Write(profileRole);
                    swpayload.Write(obj.maxScanResponses);
                    // The IRK and CSRK strings are loaded with 16 as the final argument, where
                    // most calls here pass 0. A failure in either returns false before devInfoCfg
                    // is touched.
                    rc = LoadString2Bytes(swpayload, obj.irk, GetVariableName(() => obj.irk), 16);
                    if (!rc)
                    {
                        return rc;
                    }
                    rc = LoadString2Bytes(swpayload, obj.csrk, GetVariableName(() => obj.csrk), 16);
                    if (!rc)
                    {
                        return rc;
                    }
                    // The sign counter ends the payload, after role, maxScanResponses, IRK and
                    // CSRK.
                    swpayload.Write(obj.signCounter);
                    payload.AddRange(spayload.ToArray());
                }
                // As in GAP_DeviceInit, the previous configuration is stored in tmpDevInfoCfg and
                // the new role is recorded before SendCmd runs.
                devForm.tmpDevInfoCfg = devForm.devInfoCfg;
                devForm.devInfoCfg.profileRole = profileRole;
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GAP_ConfigDeviceAddrBle3 command.
        /// </summary>
        /// <param name="obj">GAP_ConfigDeviceAddrBle3 object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_ConfigDeviceAddrBle3 obj)
        {
            bool rc = true;
            try
            {
                // Same address validation as GAP_DeviceInit: null and wrong-length results go to
                // their handlers and nothing is sent.
                byte[] bdaddr = devUtils.String2BDA_LSBMSB(obj.addr);
                if (bdaddr == null)
                {
                    rc = HandleInvalidAddress(obj.addr);
                }
                else if (bdaddr.Length != 6)
                {
                    rc = HandleInvalidAddrLength(bdaddr.Length, 6);
                }
                else
                {
                    List<byte> payload = new List<byte>();
                    using (MemoryStream spayload = new MemoryStream())
                    using (BinaryWriter swpayload = new BinaryWriter(spayload))
                    {
                        // Payload is the address type as one byte followed by the six address
                        // bytes.
                        swpayload.Write((byte)obj.addrType);
                        swpayload.Write(bdaddr);
                        payload.AddRange(spayload.ToArray());
                    }
                    rc = SendCmd(obj, payload);
                }
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GAP_DeviceDiscoveryRequestBle3 command.
        /// </summary>
        /// <param name="obj">GAP_DeviceDiscoveryRequestBle3 object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_DeviceDiscoveryRequestBle3 obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Each of the three settings is cast to one byte, giving a fixed three-byte
                    // payload.
                    swpayload.Write((byte)obj.mode);
                    swpayload.Write((byte)obj.activeScan);
                    swpayload.Write((byte)obj.whiteList);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GAP_DeviceDiscoveryCancelBle3 command.
        /// </summary>
        /// <param name="obj">GAP_DeviceDiscoveryCancelBle3 object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_DeviceDiscoveryCancelBle3 obj)
        {
            bool rc = true;
            try
            {
                // The cancel command has no parameters, so null is passed as the payload instead
                // of an empty list.
                rc = SendCmd(obj, null);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
        /// <summary>
        /// Sends a GAP_MakeDiscoverableBle3 command.
        /// </summary>
        /// <param name="obj">GAP_MakeDiscoverableBle3 object.</param>
        /// <returns>True or False depending on message status.</returns>
        public bool Send(GAP_MakeDiscoverableBle3 obj)
        {
            bool rc = true;
            try
            {
                List<byte> payload = new List<byte>();
                using (MemoryStream spayload = new MemoryStream())
                using (BinaryWriter swpayload = new BinaryWriter(spayload))
                {
                    // Event type and initiator address type come first, one byte each.
                    swpayload.Write((byte)obj.eventType);
                    swpayload.Write((byte)obj.initiatorAddrType);
                    // The initiator address string is loaded with 6 as the final argument; a
                    // failure returns false before SendCmd.
                    rc = LoadString2Bytes(swpayload, obj.initiatorAddr, GetVariableName(() => obj.initiatorAddr), 6);
                    if (!rc)
                    {
                        return rc;
                    }
                    // The channel map and the filter policy byte follow the address and end the
                    // payload.
                    swpayload.Write(obj.channelMap);
                    swpayload.Write((byte)obj.filterPolicy);
                    payload.AddRange(spayload.ToArray());
                }
                rc = SendCmd(obj, payload);
            }
            catch (Exception exc)
            {
                rc = HandleException(obj.cmdName, exc.Message);
            }
            return rc;
        }
    }
}
