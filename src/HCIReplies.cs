/*
 * Decodes one received packet into typed event objects and renders them as text. Decode picks a
 * path from rxDataIn.eventOpCode. Codes above 0xFF go to the extension decoder, which splits again
 * into ATT and GAP/command-done decoders by its own event code; 0x0E, 0x0F and 0x3E go to the
 * command complete, command status and LE meta decoders. Each decoder reads little-endian fields
 * in order with a BinaryReader and fills a nested body object. Any read past the data, or any
 * rejected value, throws, and Decode catches it to return the packet undecoded. ToString walks the
 * set body by reflection and prints one formatted line per primitive, string or array field.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace BTool
{
    /// <summary>
    /// One received event, decoded after the device's HCI and vendor event formats. A packet that
    /// cannot be decoded (unknown, too short or malformed) keeps only rxDataIn, with every body
    /// null.
    /// </summary>
    public class HCIReplies
    {
        private const string moduleName = "HCIReplies";

        /// <summary>
        /// Set for every packet, decoded or not; ToString reads eventOpCode from it for its
        /// heading.
        /// </summary>
        public RxDataIn rxDataIn;
        /// <summary>
        /// Decode sets at most one of these four bodies, chosen by rxDataIn.eventOpCode, and leaves
        /// the rest null. The LE meta and extension bodies also stay null when their sub-event or
        /// event code is unknown.
        /// </summary>
        public HCI_CommandCompleteEvent hciCommandCompleteEvent;
        public HCI_CommandStatusEvent hciCommandStatusEvent;
        public HCI_LE_GenericReportEvent hCI_LE_GenericReportEvent;
        public HCI_LE_ExtEvent hciLeExtEvent;

        /// <summary>
        /// Type name of the body object the decoder reported, for example ATT_ReadRsp rather than
        /// HCI_LE_ExtEvent. It is set only when a body was decoded, and ToString uses it as the
        /// heading.
        /// </summary>
        private string eventName;

        /// <summary>
        /// Command complete event: the header is always read, and at most one response body
        /// follows, picked by header.cmdOpCode; other opcodes keep only the header.
        /// </summary>
        public class HCI_CommandCompleteEvent
        {
            /// <summary>
            /// Read in this order: numHciCmdPkt, cmdOpCode (two bytes, little-endian), then status.
            /// </summary>
            public struct Header
            {
                public byte numHciCmdPkt;
                public ushort cmdOpCode;
                public byte status;
            }

            public class LE_SetDataLengthRsp
            {
                public ushort handle;
            }

            public class LE_ReadPhyRsp
            {
                public ushort handle;
                public byte txPhy;
                public byte rxPhy;
            }

            public Header header;
            public LE_SetDataLengthRsp lE_SetDataLengthRsp;
            public LE_ReadPhyRsp lE_ReadPhyRsp;
        }

        /// <summary>
        /// Holds the four fixed bytes of a command status event; Decode fills it inline rather than
        /// through a helper.
        /// </summary>
        public class HCI_CommandStatusEvent
        {
            public byte status;
            public byte numHciCmdPkt;
            public ushort cmdOpCode;
        }

        /// <summary>
        /// LE meta event: subEventCode picks which one of the three bodies is set, and any other
        /// sub-event makes the decoder discard the whole object.
        /// </summary>
        public class HCI_LE_GenericReportEvent
        {
            public class HCI_LE_ReadRemoteUsedFeautresEvent
            {
                public byte status;
                public ushort handle;
                /// <summary>
                /// The eight feature bytes as two-digit hex pairs joined by colons.
                /// </summary>
                public string features = string.Empty;
            }

            public class HCI_LE_SetLengthChangeEvent
            {
                public ushort handle;
                public ushort maxTxOctets;
                public ushort maxTxTime;
                public ushort maxRxOctets;
                public ushort maxRxTime;
            }

            public class HCI_LE_PhyUpdateCompleteEvent
            {
                public byte status;
                public ushort handle;
                public byte txPhy;
                public byte rxPhy;
            }

            public byte subEventCode;
            public HCI_LE_ReadRemoteUsedFeautresEvent hCI_LE_ReadRemoteUsedFeautresEvent;
            public HCI_LE_SetLengthChangeEvent hCI_LE_SetLengthChangeEvent;
            public HCI_LE_PhyUpdateCompleteEvent hCI_LE_PhyUpdateCompleteEvent;
        }

        /// <summary>
        /// Vendor event 0xFF: event opcode, status, then the body of that event. Every ATT event
        /// goes on with connHandle and pduLength; a procedure-complete event has an empty PDU.
        /// </summary>
        public class HCI_LE_ExtEvent
        {
            /// <summary>
            /// eventCode is the first two bytes of the data, little-endian, and eventStatus is the
            /// third byte; a high byte of 0x05 sends the rest to the ATT decoder.
            /// </summary>
            public struct Header
            {
                public ushort eventCode;
                public byte eventStatus;
            }

            /// <summary>
            /// pduLength is the byte count DecodeAttEvent cuts from the packet into its own reader,
            /// so a PDU parse can never read into bytes after it.
            /// </summary>
            public struct AttMsgHdr
            {
                public ushort connHandle;
                public byte pduLength;
            }

            public class ATT_ErrorRsp
            {
                public AttMsgHdr attMsgHdr;
                public byte reqOpCode;
                public ushort handle;
                public byte errorCode;
            }

            public class ATT_ExchangeMTURsp
            {
                public AttMsgHdr attMsgHdr;
                public ushort serverRxMTU;
            }

            /// <summary>
            /// uuid[i] belongs to handle[i]; UUIDs are byte strings in the order received.
            /// </summary>
            public class ATT_FindInfoRsp
            {
                public AttMsgHdr attMsgHdr;
                /// <summary>
                /// 1 means each UUID is 2 bytes and 2 means 16 bytes. It is 0 only when the PDU is
                /// empty, and then both arrays stay empty.
                /// </summary>
                public byte format;
                public ushort[] handle = new ushort[0];
                public string[] uuid = new string[0];
            }

            public class ATT_FindByTypeValueRsp
            {
                public AttMsgHdr attMsgHdr;
                public ushort[] handle = new ushort[0];
                public ushort[] groupEndHandle = new ushort[0];
            }

            public class ATT_ReadByTypeRsp
            {
                public AttMsgHdr attMsgHdr;
                /// <summary>
                /// Size of each entry counting its two-byte handle, so each value is length - 2
                /// bytes.
                /// </summary>
                public byte length;
                public ushort[] handle = new ushort[0];
                public string[] value = new string[0];
            }

            public class ATT_ReadRsp
            {
                public AttMsgHdr attMsgHdr;
                public string value = string.Empty;
            }

            public class ATT_ReadBlobRsp
            {
                public AttMsgHdr attMsgHdr;
                public string value = string.Empty;
            }

            public class ATT_ReadByGrpTypeRsp
            {
                public AttMsgHdr attMsgHdr;
                /// <summary>
                /// Size of each entry counting both two-byte handles, so each value is length - 4
                /// bytes.
                /// </summary>
                public byte length;
                public ushort[] handle = new ushort[0];
                public ushort[] endGroupHandle = new ushort[0];
                public string[] value = new string[0];
            }

            public class ATT_WriteRsp
            {
                public AttMsgHdr attMsgHdr;
            }

            /// <summary>
            /// handle, offset and value keep their defaults when the PDU is empty.
            /// </summary>
            public class ATT_PrepareWriteRsp
            {
                public AttMsgHdr attMsgHdr;
                public ushort handle;
                public ushort offset;
                public string value = string.Empty;
            }

            public class ATT_ExecuteWriteRsp
            {
                public AttMsgHdr attMsgHdr;
            }

            public class ATT_HandleValueNotification
            {
                public AttMsgHdr attMsgHdr;
                public ushort handle;
                public string value = string.Empty;
            }

            public class ATT_HandleValueIndication
            {
                public AttMsgHdr attMsgHdr;
                public ushort handle;
                public string value = string.Empty;
            }

            /// <summary>
            /// devAddr is shown most significant byte first; irk and csrk are 16 bytes each as
            /// colon-joined hex.
            /// </summary>
            public class GAP_DeviceInitDone
            {
                public string devAddr = string.Empty;
                public ushort dataPktLen;
                public byte numDataPkts;
                public string irk = string.Empty;
                public string csrk = string.Empty;
            }

            public class GAP_DeviceDiscoveryDone
            {
                public class DevInfo
                {
                    public byte eventType;
                    public byte addrType;
                    public string addr = string.Empty;
                }

                /// <summary>
                /// devices holds exactly numDevs entries, each read as 8 bytes: eventType,
                /// addrType, then a 6-byte address.
                /// </summary>
                public byte numDevs;
                public DevInfo[] devices = new DevInfo[0];
            }

            public class GAP_DeviceInformation
            {
                public byte eventType;
                public byte addrType;
                public string addr = string.Empty;
                /// <summary>
                /// Signed, so FormatValue prints it through its fallback in decimal, for example
                /// -60, unlike the hex of the unsigned fields.
                /// </summary>
                public sbyte rssi;
                public byte dataLength;
                public string data = string.Empty;
            }

            public class GAP_EstablishLink
            {
                public byte devAddrType;
                public string devAddr = string.Empty;
                public ushort connHandle;
                public byte connRole;
                public ushort connInterval;
                public ushort connLatency;
                public ushort connTimeout;
                public byte clockAccuracy;
            }

            public class GAP_TerminateLink
            {
                public ushort connHandle;
                public byte reason;
            }

            public class GAP_LinkParamUpdate
            {
                public ushort connHandle;
                public ushort connInterval;
                public ushort connLatency;
                public ushort connTimeout;
            }

            /// <summary>
            /// idInfo_BdAddr keeps the received byte order, least significant byte first.
            /// </summary>
            public class GAP_AuthenticationComplete
            {
                public ushort connHandle;
                public byte authState;
                public byte secInfo_enable;
                public byte secInfo_LTKsize;
                /// <summary>
                /// The LTKs, IRK and CSRK are 16 bytes each and the rand values 8 bytes each, all
                /// kept as colon-joined hex; signInfo_signCounter is four bytes, little-endian.
                /// </summary>
                public string secInfo_LTK = string.Empty;
                public ushort secInfo_DIV;
                public string secInfo_rand = string.Empty;
                public byte devSecInfo_enable;
                public byte devSecInfo_LTKsize;
                public string devSecInfo_LTK = string.Empty;
                public ushort devSecInfo_DIV;
                public string devSecInfo_rand = string.Empty;
                public byte idInfo_enable;
                public string idInfo_irk = string.Empty;
                public byte[] idInfo_BdAddr = new byte[6];
                public byte idInfo_addrType;
                public byte signInfo_enable;
                public string signInfo_CSRK = string.Empty;
                public uint signInfo_signCounter;
            }

            public class GAP_PasskeyNeeded
            {
                public string devAddr = string.Empty;
                public ushort connHandle;
                public byte uiInput;
                public byte uiOutput;
                /// <summary>
                /// 0 when the packet ends right after uiOutput.
                /// </summary>
                public uint numComparison;
            }

            /// <summary>
            /// The answer to an HCI extension command (events 0x0400 to 0x047F).
            /// </summary>
            public class HCIExt_CmdDone
            {
                public ushort cmdOpCode;
                /// <summary>
                /// Every byte after cmdOpCode up to the end of the packet; empty when nothing
                /// follows.
                /// </summary>
                public byte[] data = new byte[0];
            }

            /// <summary>
            /// data holds exactly dataLength bytes; a shorter packet fails the decode.
            /// </summary>
            public class GAP_HCI_ExtentionCommandStatus
            {
                public ushort cmdOpCode;
                public byte dataLength;
                public byte[] data = new byte[0];
            }

            /// <summary>
            /// Always read; at most one of the body fields below is set, the one matching
            /// header.eventCode.
            /// </summary>
            public Header header;
            public ATT_ErrorRsp attErrorRsp;
            public ATT_ExchangeMTURsp attExchangeMTURsp;
            public ATT_FindInfoRsp attFindInfoRsp;
            public ATT_FindByTypeValueRsp attFindByTypeValueRsp;
            public ATT_ReadByTypeRsp attReadByTypeRsp;
            public ATT_ReadRsp attReadRsp;
            public ATT_ReadBlobRsp attReadBlobRsp;
            public ATT_ReadByGrpTypeRsp attReadByGrpTypeRsp;
            public ATT_WriteRsp attWriteRsp;
            public ATT_PrepareWriteRsp attPrepareWriteRsp;
            public ATT_ExecuteWriteRsp attExecuteWriteRsp;
            public ATT_HandleValueNotification attHandleValueNotification;
            public ATT_HandleValueIndication attHandleValueIndication;
            public GAP_DeviceInitDone gapDeviceInitDone;
            public GAP_DeviceDiscoveryDone gapDeviceDiscoveryDone;
            public GAP_DeviceInformation gapDeviceInformation;
            public GAP_EstablishLink gapEstablishLink;
            public GAP_TerminateLink gapTerminateLink;
            public GAP_LinkParamUpdate gapLinkParamUpdate;
            public GAP_AuthenticationComplete gapAuthenticationComplete;
            public GAP_PasskeyNeeded gapPasskeyNeeded;
            public GAP_HCI_ExtentionCommandStatus gapHciCmdStat;
            public HCIExt_CmdDone hciExtCmdDone;
        }

        /// <summary>
        /// Never throws: a packet that does not decode comes back with no body.
        /// </summary>
        public static HCIReplies Decode(RxDataIn rxDataIn)
        {
            // rxDataIn is stored before decoding so that even an undecoded result keeps it.
            HCIReplies hciReplies = new HCIReplies();
            hciReplies.rxDataIn = rxDataIn;
            try
            {
                // All reads come from a fresh stream over rxDataIn.data, so every decoder starts
                // at its first byte.
                BinaryReader reader = new BinaryReader(new MemoryStream(rxDataIn.data));
                // Each branch reports the object whose type names the event; body stays null when
                // nothing was decoded, which leaves eventName unset.
                object body = null;
                // The extension decoder reads its own two-byte event code from the data rather
                // than using this value.
                if (rxDataIn.eventOpCode > 0xFF)
                {
                    hciReplies.hciLeExtEvent = DecodeExtEvent(reader, ref body);
                }
                else if (rxDataIn.eventOpCode == 0x0E)
                {
                    hciReplies.hciCommandCompleteEvent = DecodeCommandComplete(reader);
                    body = hciReplies.hciCommandCompleteEvent;
                }
                else if (rxDataIn.eventOpCode == 0x0F)
                {
                    // The four bytes are status, numHciCmdPkt and a little-endian opcode, with
                    // status first, unlike the command complete header; anything after them is
                    // ignored.
                    HCI_CommandStatusEvent cmdStatus = new HCI_CommandStatusEvent();
                    cmdStatus.status = reader.ReadByte();
                    cmdStatus.numHciCmdPkt = reader.ReadByte();
                    cmdStatus.cmdOpCode = reader.ReadUInt16();
                    hciReplies.hciCommandStatusEvent = cmdStatus;
                    body = cmdStatus;
                }
                else if (rxDataIn.eventOpCode == 0x3E)
                {
                    hciReplies.hCI_LE_GenericReportEvent = DecodeLeMetaEvent(reader, ref body);
                }
                // Any other eventOpCode skips every branch, so body stays null and the result is
                // raw.
                if (body != null)
                {
                    hciReplies.eventName = body.GetType().Name;
                }
            }
            catch (Exception)
            {
                // Any failure lands here, such as a short packet, an unknown find-information
                // format or a negative value length. A new object replaces the partly filled one,
                // so no half-decoded body is returned.
                hciReplies = new HCIReplies();
                hciReplies.rxDataIn = rxDataIn;
            }
            return hciReplies;
        }

        /// <summary>
        /// Reads the header, then a response body only for opcodes 0x2022 and 0x2030; any bytes
        /// after what is read are left unread.
        /// </summary>
        private static HCI_CommandCompleteEvent DecodeCommandComplete(BinaryReader reader)
        {
            HCI_CommandCompleteEvent cmdComplete = new HCI_CommandCompleteEvent();
            cmdComplete.header.numHciCmdPkt = reader.ReadByte();
            cmdComplete.header.cmdOpCode = reader.ReadUInt16();
            cmdComplete.header.status = reader.ReadByte();
            switch (cmdComplete.header.cmdOpCode)
            {
                case 0x2022:
                    cmdComplete.lE_SetDataLengthRsp = new HCI_CommandCompleteEvent.LE_SetDataLengthRsp { handle = reader.ReadUInt16() };
                    break;
                case 0x2030:
                    cmdComplete.lE_ReadPhyRsp = new HCI_CommandCompleteEvent.LE_ReadPhyRsp
                    {
                        handle = reader.ReadUInt16(),
                        txPhy = reader.ReadByte(),
                        rxPhy = reader.ReadByte(),
                    };
                    break;
            }
            return cmdComplete;
        }

        /// <summary>
        /// Reads the sub-event code, then the fixed layout for that sub-event, and sets body to the
        /// inner object so that eventName names the sub-event. An unknown sub-event returns null,
        /// and Decode then leaves the LE meta body null.
        /// </summary>
        private static HCI_LE_GenericReportEvent DecodeLeMetaEvent(BinaryReader reader, ref object body)
        {
            HCI_LE_GenericReportEvent leEvent = new HCI_LE_GenericReportEvent();
            leEvent.subEventCode = reader.ReadByte();
            switch (leEvent.subEventCode)
            {
                case 0x04:
                    body = leEvent.hCI_LE_ReadRemoteUsedFeautresEvent = new HCI_LE_GenericReportEvent.HCI_LE_ReadRemoteUsedFeautresEvent
                    {
                        status = reader.ReadByte(),
                        handle = reader.ReadUInt16(),
                        features = ReadStr(reader, 8),
                    };
                    break;
                case 0x07:
                    body = leEvent.hCI_LE_SetLengthChangeEvent = new HCI_LE_GenericReportEvent.HCI_LE_SetLengthChangeEvent
                    {
                        handle = reader.ReadUInt16(),
                        maxTxOctets = reader.ReadUInt16(),
                        maxTxTime = reader.ReadUInt16(),
                        maxRxOctets = reader.ReadUInt16(),
                        maxRxTime = reader.ReadUInt16(),
                    };
                    break;
                case 0x0C:
                    body = leEvent.hCI_LE_PhyUpdateCompleteEvent = new HCI_LE_GenericReportEvent.HCI_LE_PhyUpdateCompleteEvent
                    {
                        status = reader.ReadByte(),
                        handle = reader.ReadUInt16(),
                        txPhy = reader.ReadByte(),
                        rxPhy = reader.ReadByte(),
                    };
                    break;
                default:
                    return null;
            }
            return leEvent;
        }

        /// <summary>
        /// Reads the three-byte header and hands the rest to the ATT or GAP decoder. When that
        /// decoder knows no such event code it returns null, which keeps hciLeExtEvent null, so
        /// ToString treats the packet as raw.
        /// </summary>
        private static HCI_LE_ExtEvent DecodeExtEvent(BinaryReader reader, ref object body)
        {
            HCI_LE_ExtEvent ext = new HCI_LE_ExtEvent();
            ext.header.eventCode = reader.ReadUInt16();
            ext.header.eventStatus = reader.ReadByte();
            // Masking keeps the high byte: 0x0513 & 0xFF00 = 0x0500 goes to ATT, while 0x0605 &
            // 0xFF00 = 0x0600 goes to GAP.
            if ((ext.header.eventCode & 0xFF00) == 0x0500)
            {
                body = DecodeAttEvent(reader, ext);
            }
            else
            {
                body = DecodeGapEvent(reader, ext);
            }
            return body == null ? null : ext;
        }

        /// <summary>
        /// Reads connHandle and pduLength, then parses the PDU from its own reader over exactly
        /// pduLength bytes, so AtEnd loops stop at the PDU's end and bytes after it are ignored. It
        /// sets the matching ext field and returns the same object, or returns null for an ATT code
        /// it does not decode.
        /// </summary>
        private static object DecodeAttEvent(BinaryReader reader, HCI_LE_ExtEvent ext)
        {
            HCI_LE_ExtEvent.AttMsgHdr attMsgHdr = new HCI_LE_ExtEvent.AttMsgHdr();
            attMsgHdr.connHandle = reader.ReadUInt16();
            attMsgHdr.pduLength = reader.ReadByte();
            // ReadBytes throws if fewer than pduLength bytes remain, so a truncated PDU fails the
            // whole decode.
            BinaryReader pdu = new BinaryReader(new MemoryStream(ReadBytes(reader, attMsgHdr.pduLength)));
            // An empty PDU is accepted by the list, read, write and prepare-write cases, giving
            // empty arrays, empty strings or default fields. The error, MTU and handle-value cases
            // read a field unconditionally, so an empty PDU makes them throw.
            bool hasPdu = attMsgHdr.pduLength > 0;
            // These lists are shared by the list-type cases and turned into arrays, so each array
            // gets one entry per loop pass.
            List<ushort> handles = new List<ushort>();
            List<ushort> endHandles = new List<ushort>();
            List<string> strs = new List<string>();

            switch (ext.header.eventCode)
            {
                case 0x0501:
                    return ext.attErrorRsp = new HCI_LE_ExtEvent.ATT_ErrorRsp
                    {
                        attMsgHdr = attMsgHdr,
                        reqOpCode = pdu.ReadByte(),
                        handle = pdu.ReadUInt16(),
                        errorCode = pdu.ReadByte(),
                    };
                case 0x0503:
                    return ext.attExchangeMTURsp = new HCI_LE_ExtEvent.ATT_ExchangeMTURsp { attMsgHdr = attMsgHdr, serverRxMTU = pdu.ReadUInt16() };
                case 0x0505:
                    // Example: a 9-byte PDU with format 1 holds the format byte and two entries of
                    // a 2-byte handle plus a 2-byte UUID, so two handles are read.
                    byte format = hasPdu ? pdu.ReadByte() : (byte)0;
                    // Any other format throws, which Decode turns into an undecoded packet.
                    if (hasPdu && format != 1 && format != 2)
                    {
                        throw new InvalidDataException("Format " + format);
                    }
                    while (!AtEnd(pdu))
                    {
                        handles.Add(pdu.ReadUInt16());
                        strs.Add(ReadStr(pdu, format == 1 ? 2 : 16));
                    }
                    return ext.attFindInfoRsp = new HCI_LE_ExtEvent.ATT_FindInfoRsp
                    {
                        attMsgHdr = attMsgHdr,
                        format = format,
                        handle = handles.ToArray(),
                        uuid = strs.ToArray(),
                    };
                case 0x0507:
                    // Entries are pairs of handle and group end handle; a PDU whose length is not
                    // a multiple of 4 throws on its last read.
                    while (!AtEnd(pdu))
                    {
                        handles.Add(pdu.ReadUInt16());
                        endHandles.Add(pdu.ReadUInt16());
                    }
                    return ext.attFindByTypeValueRsp = new HCI_LE_ExtEvent.ATT_FindByTypeValueRsp
                    {
                        attMsgHdr = attMsgHdr,
                        handle = handles.ToArray(),
                        groupEndHandle = endHandles.ToArray(),
                    };
                case 0x0509:
                    // Example: length 7 reads a handle and a 5-byte value per entry. A length of 2
                    // gives empty values. A length below 2 with entries present makes the count
                    // negative, which BinaryReader.ReadBytes rejects by throwing.
                    byte length = hasPdu ? pdu.ReadByte() : (byte)0;
                    while (!AtEnd(pdu))
                    {
                        handles.Add(pdu.ReadUInt16());
                        strs.Add(ReadStr(pdu, length - 2));
                    }
                    return ext.attReadByTypeRsp = new HCI_LE_ExtEvent.ATT_ReadByTypeRsp
                    {
                        attMsgHdr = attMsgHdr,
                        length = length,
                        handle = handles.ToArray(),
                        value = strs.ToArray(),
                    };
                case 0x050B:
                    // The pdu reader is still at its start here, so reading pduLength bytes takes
                    // the whole PDU as the value.
                    return ext.attReadRsp = new HCI_LE_ExtEvent.ATT_ReadRsp { attMsgHdr = attMsgHdr, value = ReadStr(pdu, attMsgHdr.pduLength) };
                case 0x050D:
                    return ext.attReadBlobRsp = new HCI_LE_ExtEvent.ATT_ReadBlobRsp { attMsgHdr = attMsgHdr, value = ReadStr(pdu, attMsgHdr.pduLength) };
                case 0x0511:
                    byte grpLength = hasPdu ? pdu.ReadByte() : (byte)0;
                    while (!AtEnd(pdu))
                    {
                        handles.Add(pdu.ReadUInt16());
                        endHandles.Add(pdu.ReadUInt16());
                        // Example: grpLength 6 gives a handle, an end handle and a 2-byte value
                        // per entry.
                        strs.Add(ReadStr(pdu, grpLength - 4));
                    }
                    return ext.attReadByGrpTypeRsp = new HCI_LE_ExtEvent.ATT_ReadByGrpTypeRsp
                    {
                        attMsgHdr = attMsgHdr,
                        length = grpLength,
                        handle = handles.ToArray(),
                        endGroupHandle = endHandles.ToArray(),
                        value = strs.ToArray(),
                    };
                case 0x0513:
                    return ext.attWriteRsp = new HCI_LE_ExtEvent.ATT_WriteRsp { attMsgHdr = attMsgHdr };
                case 0x0517:
                    ext.attPrepareWriteRsp = new HCI_LE_ExtEvent.ATT_PrepareWriteRsp { attMsgHdr = attMsgHdr };
                    // With a PDU, the first four bytes are handle and offset and the remaining
                    // pduLength - 4 bytes are the value; a PDU of 1 to 3 bytes throws.
                    if (hasPdu)
                    {
                        ext.attPrepareWriteRsp.handle = pdu.ReadUInt16();
                        ext.attPrepareWriteRsp.offset = pdu.ReadUInt16();
                        ext.attPrepareWriteRsp.value = ReadStr(pdu, attMsgHdr.pduLength - 4);
                    }
                    return ext.attPrepareWriteRsp;
                case 0x0519:
                    return ext.attExecuteWriteRsp = new HCI_LE_ExtEvent.ATT_ExecuteWriteRsp { attMsgHdr = attMsgHdr };
                case 0x051B:
                    // The value is everything after the two-byte handle; the indication case below
                    // has the same layout.
                    return ext.attHandleValueNotification = new HCI_LE_ExtEvent.ATT_HandleValueNotification
                    {
                        attMsgHdr = attMsgHdr,
                        handle = pdu.ReadUInt16(),
                        value = ReadStr(pdu, attMsgHdr.pduLength - 2),
                    };
                case 0x051D:
                    return ext.attHandleValueIndication = new HCI_LE_ExtEvent.ATT_HandleValueIndication
                    {
                        attMsgHdr = attMsgHdr,
                        handle = pdu.ReadUInt16(),
                        value = ReadStr(pdu, attMsgHdr.pduLength - 2),
                    };
            }
            return null;
        }

        /// <summary>
        /// Tries the known GAP event codes first, then treats 0x0400 to 0x047F as an HCI extension
        /// command done, and returns null for anything else. Fields are read straight from the
        /// packet reader, so bytes left after the last field are ignored, except in the
        /// command-done case, which takes all of them.
        /// </summary>
        private static object DecodeGapEvent(BinaryReader reader, HCI_LE_ExtEvent ext)
        {
            switch (ext.header.eventCode)
            {
                case 0x0600:
                    return ext.gapDeviceInitDone = new HCI_LE_ExtEvent.GAP_DeviceInitDone
                    {
                        devAddr = ReadAddr(reader),
                        dataPktLen = reader.ReadUInt16(),
                        numDataPkts = reader.ReadByte(),
                        irk = ReadStr(reader, 16),
                        csrk = ReadStr(reader, 16),
                    };
                case 0x0601:
                    HCI_LE_ExtEvent.GAP_DeviceDiscoveryDone discoveryDone = new HCI_LE_ExtEvent.GAP_DeviceDiscoveryDone();
                    discoveryDone.numDevs = reader.ReadByte();
                    // The lambda reads from the shared reader, and ToArray runs it once per index
                    // in order, so the devices come out in packet order.
                    discoveryDone.devices = Enumerable.Range(0, discoveryDone.numDevs).Select(i => new HCI_LE_ExtEvent.GAP_DeviceDiscoveryDone.DevInfo
                    {
                        eventType = reader.ReadByte(),
                        addrType = reader.ReadByte(),
                        addr = ReadAddr(reader),
                    }).ToArray();
                    return ext.gapDeviceDiscoveryDone = discoveryDone;
                case 0x0605:
                    return ext.gapEstablishLink = new HCI_LE_ExtEvent.GAP_EstablishLink
                    {
                        devAddrType = reader.ReadByte(),
                        devAddr = ReadAddr(reader),
                        connHandle = reader.ReadUInt16(),
                        connRole = reader.ReadByte(),
                        connInterval = reader.ReadUInt16(),
                        connLatency = reader.ReadUInt16(),
                        connTimeout = reader.ReadUInt16(),
                        clockAccuracy = reader.ReadByte(),
                    };
                case 0x0606:
                    return ext.gapTerminateLink = new HCI_LE_ExtEvent.GAP_TerminateLink
                    {
                        connHandle = reader.ReadUInt16(),
                        reason = reader.ReadByte(),
                    };
                case 0x0607:
                    return ext.gapLinkParamUpdate = new HCI_LE_ExtEvent.GAP_LinkParamUpdate
                    {
                        connHandle = reader.ReadUInt16(),
                        connInterval = reader.ReadUInt16(),
                        connLatency = reader.ReadUInt16(),
                        connTimeout = reader.ReadUInt16(),
                    };
                case 0x060A:
                    return ext.gapAuthenticationComplete = new HCI_LE_ExtEvent.GAP_AuthenticationComplete
                    {
                        connHandle = reader.ReadUInt16(),
                        authState = reader.ReadByte(),
                        secInfo_enable = reader.ReadByte(),
                        secInfo_LTKsize = reader.ReadByte(),
                        secInfo_LTK = ReadStr(reader, 16),
                        secInfo_DIV = reader.ReadUInt16(),
                        secInfo_rand = ReadStr(reader, 8),
                        devSecInfo_enable = reader.ReadByte(),
                        devSecInfo_LTKsize = reader.ReadByte(),
                        devSecInfo_LTK = ReadStr(reader, 16),
                        devSecInfo_DIV = reader.ReadUInt16(),
                        devSecInfo_rand = ReadStr(reader, 8),
                        idInfo_enable = reader.ReadByte(),
                        idInfo_irk = ReadStr(reader, 16),
                        idInfo_BdAddr = ReadBytes(reader, 6),
                        idInfo_addrType = reader.ReadByte(),
                        signInfo_enable = reader.ReadByte(),
                        signInfo_CSRK = ReadStr(reader, 16),
                        signInfo_signCounter = reader.ReadUInt32(),
                    };
                case 0x060B:
                    // After uiOutput, zero remaining bytes leaves numComparison at 0, while one to
                    // three leftover bytes make ReadUInt32 throw.
                    return ext.gapPasskeyNeeded = new HCI_LE_ExtEvent.GAP_PasskeyNeeded
                    {
                        devAddr = ReadAddr(reader),
                        connHandle = reader.ReadUInt16(),
                        uiInput = reader.ReadByte(),
                        uiOutput = reader.ReadByte(),
                        // Only newer devices send the comparison value.
                        numComparison = AtEnd(reader) ? 0 : reader.ReadUInt32(),
                    };
                case 0x060D:
                    HCI_LE_ExtEvent.GAP_DeviceInformation devInfo = new HCI_LE_ExtEvent.GAP_DeviceInformation();
                    devInfo.eventType = reader.ReadByte();
                    devInfo.addrType = reader.ReadByte();
                    devInfo.addr = ReadAddr(reader);
                    devInfo.rssi = reader.ReadSByte();
                    devInfo.dataLength = reader.ReadByte();
                    // Exactly dataLength bytes as colon-joined hex; a dataLength of 0 gives an
                    // empty string.
                    devInfo.data = ReadStr(reader, devInfo.dataLength);
                    return ext.gapDeviceInformation = devInfo;
                case 0x067F:
                    HCI_LE_ExtEvent.GAP_HCI_ExtentionCommandStatus cmdStat = new HCI_LE_ExtEvent.GAP_HCI_ExtentionCommandStatus();
                    cmdStat.cmdOpCode = reader.ReadUInt16();
                    cmdStat.dataLength = reader.ReadByte();
                    cmdStat.data = ReadBytes(reader, cmdStat.dataLength);
                    return ext.gapHciCmdStat = cmdStat;
            }
            // The mask clears the low seven bits: 0x0412 & 0xFF80 = 0x0400 matches, while 0x0480 &
            // 0xFF80 = 0x0480 does not.
            if ((ext.header.eventCode & 0xFF80) == 0x0400)
            {
                HCI_LE_ExtEvent.HCIExt_CmdDone cmdDone = new HCI_LE_ExtEvent.HCIExt_CmdDone();
                cmdDone.cmdOpCode = reader.ReadUInt16();
                // Takes every byte from the current position to the end of the packet, so data may
                // be empty.
                cmdDone.data = ReadBytes(reader, (int)(reader.BaseStream.Length - reader.BaseStream.Position));
                return ext.hciExtCmdDone = cmdDone;
            }
            return null;
        }

        /// <summary>
        /// True once the reader has consumed every byte of its stream; the ATT list loops and the
        /// optional passkey field depend on it.
        /// </summary>
        private static bool AtEnd(BinaryReader reader)
        {
            return reader.BaseStream.Position >= reader.BaseStream.Length;
        }

        /// <summary>
        /// BinaryReader.ReadBytes returns fewer bytes instead of failing at the end of the stream.
        /// Comparing the length turns a short read into an EndOfStreamException, which Decode
        /// catches. A negative count already throws inside ReadBytes.
        /// </summary>
        private static byte[] ReadBytes(BinaryReader reader, int count)
        {
            byte[] bytes = reader.ReadBytes(count);
            if (bytes.Length != count)
            {
                throw new EndOfStreamException();
            }
            return bytes;
        }

        private static string ReadStr(BinaryReader reader, int count)
        {
            // Example: bytes 0x0A and 0xFF become 0A:FF, and a count of 0 gives an empty string.
            return string.Join(":", ReadBytes(reader, count).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// A device address arrives least significant byte first and is shown most significant
        /// first.
        /// </summary>
        private static string ReadAddr(BinaryReader reader)
        {
            // Example: received bytes 11 22 33 44 55 66 become 66:55:44:33:22:11.
            return string.Join(":", Enumerable.Reverse(ReadBytes(reader, 6)).Select(b => b.ToString("X2")));
        }

        /// <summary>
        /// The event's name and code, then one line per field; a raw packet says so.
        /// </summary>
        public override string ToString()
        {
            // Decode sets at most one of these, so the order of the ?? chain does not change which
            // one is chosen.
            object evt = hciLeExtEvent ?? hciCommandCompleteEvent ?? (object)hciCommandStatusEvent ?? hCI_LE_GenericReportEvent;
            if (evt == null)
            {
                // Example: an undecoded eventOpCode of 0x3E prints as Event 0x003E (raw, not
                // decoded).
                return "Event 0x" + rxDataIn.eventOpCode.ToString("X4") + " (raw, not decoded)";
            }
            // eventName names the inner body, while the code in brackets is rxDataIn.eventOpCode,
            // not the extension event's own code.
            StringBuilder text = new StringBuilder(eventName + " (0x" + rxDataIn.eventOpCode.ToString("X4") + ")");
            AppendFields(text, evt);
            return text.ToString();
        }

        /// <summary>
        /// Appends one line per field that holds a value, recursing into nested objects so their
        /// fields appear flat under their own names, without the container's name.
        /// </summary>
        private static void AppendFields(StringBuilder text, object obj)
        {
            foreach (FieldInfo field in obj.GetType().GetFields())
            {
                object value = field.GetValue(obj);
                // Null fields are skipped, so unset sibling bodies, such as the ATT bodies of a
                // GAP event, print nothing.
                if (value == null)
                {
                    continue;
                }
                // string[] is excluded because array covariance makes it an object[] too, and it
                // must reach FormatValue to print as one joined line. DevInfo[] and other
                // reference-type arrays print each element's fields in turn.
                if (value is object[] objects && !(value is string[]))
                {
                    foreach (object element in objects)
                    {
                        AppendFields(text, element);
                    }
                }
                else if (!field.FieldType.IsPrimitive && !field.FieldType.IsArray && field.FieldType != typeof(string))
                {
                    // Structs such as Header and AttMsgHdr, and nested body classes, are expanded
                    // here field by field.
                    AppendFields(text, value);
                }
                else
                {
                    // Primitives, strings and value-type arrays such as byte[] and ushort[] print
                    // here, each on its own line with a leading space.
                    text.Append(Environment.NewLine + " " + field.Name + ": " + FormatValue(value));
                }
            }
        }

        private static string FormatValue(object value)
        {
            // Example: a ushort of 0x17 prints as 0x0017 and a byte of 5 as 0x05; strings, sbyte
            // and any other type fall back to ToString.
            switch (value)
            {
                case byte b:
                    return "0x" + b.ToString("X2");
                case ushort u:
                    return "0x" + u.ToString("X4");
                case uint u:
                    return "0x" + u.ToString("X8");
                case byte[] bytes:
                    return string.Join(":", bytes.Select(b => b.ToString("X2")));
                case ushort[] values:
                    return string.Join(", ", values.Select(u => "0x" + u.ToString("X4")));
                case string[] strs:
                    return string.Join(", ", strs);
            }
            return value.ToString();
        }
    }
}
