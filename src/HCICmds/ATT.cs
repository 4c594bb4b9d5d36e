/*
 * Declares the byte-sized code enums and one class per ATT message. Each class holds a cmdName
 * string, an opCodeValue and a settable, defaulted property for every parameter. None of the
 * classes has behaviour, so a new instance is already a complete set of defaults that can be
 * changed property by property. Every opCodeValue here has 0xFD as its high byte, and every class
 * starts connHandle at 0xFFFE. Byte sequences are held as colon-separated hex strings, not byte
 * arrays.
 */
namespace HCICmds.ATT
{
    /// <summary>
    /// The values run without gaps from 0x01 to 0x11, and none is zero. A byte outside that range
    /// still casts to this type, but it is no named member, so ToString gives its digits, e.g. "18"
    /// for 0x12.
    /// </summary>
    public enum ErrorCodes : byte
    {
        InvalidHandle = 0x01,
        ReadNotPermitted = 0x02,
        WriteNotPermitted = 0x03,
        InvalidPdu = 0x04,
        InsufficientAuthentication = 0x05,
        RequestNotSupported = 0x06,
        InvalidOffset = 0x07,
        InsufficientAuthorization = 0x08,
        PrepareQueueFull = 0x09,
        AttributeNotFound = 0x0A,
        AttributeNotLong = 0x0B,
        InsufficientKeySize = 0x0C,
        InvalidAttributeValueLength = 0x0D,
        UnlikelyError = 0x0E,
        InsufficientEncryption = 0x0F,
        UnsupportedGroupType = 0x10,
        InsufficientResources = 0x11,
    }

    /// <summary>
    /// Two values only, and neither is zero. ATT_FindInfoRsp pairs its default HandleUuid16 with an
    /// info string that is kept separately.
    /// </summary>
    public enum FindInfoFormat : byte
    {
        HandleUuid16 = 0x01,
        HandleUuid128 = 0x02,
    }

    /// <summary>
    /// SignatureTypes and CommandTypes are separate 0/1 flags, both carried by ATT_WriteReq. Their
    /// defaults, NotIncluded and NotCommand, are the zero members.
    /// </summary>
    public enum SignatureTypes : byte
    {
        NotIncluded = 0x00,
        Included = 0x01,
    }

    public enum CommandTypes : byte
    {
        NotCommand = 0x00,
        Command = 0x01,
    }

    /// <summary>
    /// ATT_ExecuteWriteReq defaults to WriteAll (0x01), not to the zero member.
    /// </summary>
    public enum ExecuteWriteFlags : byte
    {
        CancelAll = 0x00,
        WriteAll = 0x01,
    }

    public class ATT_ErrorRsp
    {
        /// <summary>
        /// cmdName and opCodeValue are public fields, not properties. Reflection over properties,
        /// such as Type.GetProperties, lists only the parameters and not these two. Being neither
        /// const nor readonly, they can also be changed per instance.
        /// </summary>
        public string cmdName = "ATT_ErrorRsp";
        public ushort opCodeValue = 0xFD01;
        /// <summary>
        /// Split with DataUtils.GetByte32, this default gives 0xFE at index 0 and 0xFF at index 1.
        /// The same default is used in every class of this namespace.
        /// </summary>
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// reqOpcode is a raw byte, not one of the typed enums, so any value 0x00-0xFF is accepted.
        /// </summary>
        public byte reqOpcode { get; set; } = 0x00;
        public ushort handle { get; set; } = 0x0001;
        public ErrorCodes errorCode { get; set; } = ErrorCodes.InvalidHandle;
    }

    /// <summary>
    /// Request and response opcodes pair up with the response one higher in the low byte:
    /// 0xFD02/0xFD03 here, and likewise 04/05 through 12/13, 16/17 and 18/19.
    /// </summary>
    public class ATT_ExchangeMTUReq
    {
        public string cmdName = "ATT_ExchangeMTUReq";
        public ushort opCodeValue = 0xFD02;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// 23 is decimal, which is 0x0017. The response class below uses the same default.
        /// </summary>
        public ushort clientRxMTU { get; set; } = 23;
    }

    public class ATT_ExchangeMTURsp
    {
        public string cmdName = "ATT_ExchangeMTURsp";
        public ushort opCodeValue = 0xFD03;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort serverRxMTU { get; set; } = 23;
    }

    public class ATT_FindInfoReq
    {
        public string cmdName = "ATT_FindInfoReq";
        public ushort opCodeValue = 0xFD04;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        /// <summary>
        /// The defaults span 0x0001 to 0xFFFF, the full 16-bit handle range above zero. Nothing
        /// here checks that startHandle does not exceed endHandle.
        /// </summary>
        public ushort endHandle { get; set; } = 0xFFFF;
    }

    public class ATT_FindInfoRsp
    {
        public string cmdName = "ATT_FindInfoRsp";
        public ushort opCodeValue = 0xFD05;
        public ushort connHandle { get; set; } = 0xFFFE;
        public FindInfoFormat format { get; set; } = FindInfoFormat.HandleUuid16;
        /// <summary>
        /// Colon-separated hex bytes: DataUtils.GetHexBytes("00:00", new[] { ':' }) gives { 0x00,
        /// 0x00 }. A group that is not exactly one byte of hex makes it return null.
        /// </summary>
        public string info { get; set; } = "00:00";
    }

    public class ATT_FindByTypeValueReq
    {
        public string cmdName = "ATT_FindByTypeValueReq";
        public ushort opCodeValue = 0xFD06;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
        /// <summary>
        /// The bytes keep the order written: "00:28" parses to { 0x00, 0x28 }. GetStringFromBytes
        /// on that array with ":" and reverse set gives "28:00", so the reverse flag decides which
        /// order appears in the text.
        /// </summary>
        public string type { get; set; } = "00:28";
        public string value { get; set; } = "00:00";
    }

    public class ATT_FindByTypeValueRsp
    {
        public string cmdName = "ATT_FindByTypeValueRsp";
        public ushort opCodeValue = 0xFD07;
        public ushort connHandle { get; set; } = 0xFFFE;
        public string handlesInfo { get; set; } = "00:00";
    }

    public class ATT_ReadByTypeReq
    {
        public string cmdName = "ATT_ReadByTypeReq";
        public ushort opCodeValue = 0xFD08;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
        public string type { get; set; } = "03:28";
    }

    public class ATT_ReadByTypeRsp
    {
        public string cmdName = "ATT_ReadByTypeRsp";
        public ushort opCodeValue = 0xFD09;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// length is a separate byte and is not computed from dataList. Changing either one leaves
        /// the other as it was.
        /// </summary>
        public byte length { get; set; } = 0x00;
        public string dataList { get; set; } = "00:00";
    }

    public class ATT_ReadReq
    {
        public string cmdName = "ATT_ReadReq";
        public ushort opCodeValue = 0xFD0A;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
    }

    public class ATT_ReadRsp
    {
        public string cmdName = "ATT_ReadRsp";
        public ushort opCodeValue = 0xFD0B;
        public ushort connHandle { get; set; } = 0xFFFE;
        public string value { get; set; } = "00:00";
    }

    public class ATT_ReadBlobReq
    {
        public string cmdName = "ATT_ReadBlobReq";
        public ushort opCodeValue = 0xFD0C;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
    }

    public class ATT_ReadBlobRsp
    {
        public string cmdName = "ATT_ReadBlobRsp";
        public ushort opCodeValue = 0xFD0D;
        public ushort connHandle { get; set; } = 0xFFFE;
        public string value { get; set; } = "00:00";
    }

    public class ATT_ReadMultiReq
    {
        public string cmdName = "ATT_ReadMultiReq";
        public ushort opCodeValue = 0xFD0E;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// Unlike the other strings, this lists 16-bit handles with a 0x prefix, separated by ';'.
        /// GetHexBytes cannot read it: AllowHexSpecifier rejects the "0x" prefix, so it returns
        /// null.
        /// </summary>
        public string handles { get; set; } = "0x0001;0x0002";
    }

    public class ATT_ReadMultiRsp
    {
        public string cmdName = "ATT_ReadMultiRsp";
        public ushort opCodeValue = 0xFD0F;
        public ushort connHandle { get; set; } = 0xFFFE;
        public string values { get; set; } = "00:00";
    }

    public class ATT_ReadByGrpTypeReq
    {
        public string cmdName = "ATT_ReadByGrpTypeReq";
        public ushort opCodeValue = 0xFD10;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort startHandle { get; set; } = 0x0001;
        public ushort endHandle { get; set; } = 0xFFFF;
        public string groupType { get; set; } = "00:28";
    }

    public class ATT_ReadByGrpTypeRsp
    {
        public string cmdName = "ATT_ReadByGrpTypeRsp";
        public ushort opCodeValue = 0xFD11;
        public ushort connHandle { get; set; } = 0xFFFE;
        public byte length { get; set; } = 0x00;
        public string dataList { get; set; } = "00:00";
    }

    public class ATT_WriteReq
    {
        public string cmdName = "ATT_WriteReq";
        public ushort opCodeValue = 0xFD12;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// The two flags are independent, so all four combinations can be set.
        /// </summary>
        public SignatureTypes signature { get; set; } = SignatureTypes.NotIncluded;
        public CommandTypes command { get; set; } = CommandTypes.NotCommand;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class ATT_WriteRsp
    {
        public string cmdName = "ATT_WriteRsp";
        public ushort opCodeValue = 0xFD13;
        public ushort connHandle { get; set; } = 0xFFFE;
    }

    public class ATT_PrepareWriteReq
    {
        public string cmdName = "ATT_PrepareWriteReq";
        public ushort opCodeValue = 0xFD16;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
        public string value { get; set; } = "00:00";
    }

    public class ATT_PrepareWriteRsp
    {
        public string cmdName = "ATT_PrepareWriteRsp";
        public ushort opCodeValue = 0xFD17;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ushort handle { get; set; } = 0x0001;
        public ushort offset { get; set; } = 0x0000;
        public string value { get; set; } = "00:00";
    }

    public class ATT_ExecuteWriteReq
    {
        public string cmdName = "ATT_ExecuteWriteReq";
        public ushort opCodeValue = 0xFD18;
        public ushort connHandle { get; set; } = 0xFFFE;
        public ExecuteWriteFlags flags { get; set; } = ExecuteWriteFlags.WriteAll;
    }

    public class ATT_ExecuteWriteRsp
    {
        public string cmdName = "ATT_ExecuteWriteRsp";
        public ushort opCodeValue = 0xFD19;
        public ushort connHandle { get; set; } = 0xFFFE;
    }

    public class ATT_HandleValueNotification
    {
        public string cmdName = "ATT_HandleValueNotification";
        public ushort opCodeValue = 0xFD1B;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// A notification and an indication carry the same fields and differ only in class, cmdName
        /// and opcode.
        /// </summary>
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    public class ATT_HandleValueIndication
    {
        public string cmdName = "ATT_HandleValueIndication";
        public ushort opCodeValue = 0xFD1D;
        public ushort connHandle { get; set; } = 0xFFFE;
        public EnableDisable authenticated { get; set; } = EnableDisable.Disable;
        public ushort handle { get; set; } = 0x0001;
        public string value { get; set; } = "00:00";
    }

    /// <summary>
    /// Carries nothing but the connection handle.
    /// </summary>
    public class ATT_HandleValueConfirmation
    {
        public string cmdName = "ATT_HandleValueConfirmation";
        public ushort opCodeValue = 0xFD1E;
        public ushort connHandle { get; set; } = 0xFFFE;
    }
}
