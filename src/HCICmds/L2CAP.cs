/*
 * Declares the L2CAP commands that can be sent as plain parameter holders, plus two enums for
 * their coded fields. Each command class pairs a display name and a fixed 16-bit opcode, held as
 * public fields, with its parameters, held as settable auto-properties with defaults. The classes
 * do no work themselves and share no state.
 */
namespace HCICmds.L2CAP
{
    /// <summary>
    /// Values for L2CAP_InfoReq.infoType, on a ushort base type like the other two-byte parameters.
    /// </summary>
    public enum InfoTypes : ushort
    {
        CONNECTIONLESS_MTU = 0x0001,
        EXTENDED_FEATURES = 0x0002,
        FIXED_CHANNELS = 0x0003,
    }

    /// <summary>
    /// Results for L2CAP_ConnectRsp.connectResult; only the listed codes have names, so any other
    /// ushort cast to this type prints as its number.
    /// </summary>
    public enum ConnectResult : ushort
    {
        Success = 0x0000,
        PsmNotSupported = 0x0002,
        NoResourcesAvailable = 0x0004,
        InsufficientAuthentication = 0x0005,
        InsufficientAuthorization = 0x0006,
        InsufficientEncryptionKeySize = 0x0007,
        InsufficientEncryption = 0x0008,
    }

    public class L2CAP_DisconnectReq
    {
        /// <summary>
        /// cmdName and opCodeValue are fields, not properties, so code that lists a class's
        /// properties through reflection sees only the command parameters.
        /// </summary>
        public string cmdName = "L2CAP_DisconnectReq";
        public ushort opCodeValue = 0xFC86;
        /// <summary>
        /// Every CID in this file defaults to 0x0040.
        /// </summary>
        public ushort CID { get; set; } = 0x0040;
    }

    public class L2CAP_InfoReq
    {
        public string cmdName = "L2CAP_InfoReq";
        public ushort opCodeValue = 0xFC8A;
        /// <summary>
        /// Every connHandle in this file defaults to 0xFFFE.
        /// </summary>
        public ushort connHandle { get; set; } = 0xFFFE;
        public InfoTypes infoType { get; set; } = InfoTypes.EXTENDED_FEATURES;
    }

    public class L2CAP_ConnParamUpdateReq
    {
        public string cmdName = "L2CAP_ConnParamUpdateReq";
        public ushort opCodeValue = 0xFC92;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// intervalMin and intervalMax share the default 0x0050, so by default the request names
        /// one interval rather than a range.
        /// </summary>
        public ushort intervalMin { get; set; } = 0x0050;
        public ushort intervalMax { get; set; } = 0x0050;
        public ushort peripheralLatency { get; set; } = 0x0000;
        public ushort timeoutMultiplier { get; set; } = 0x07D0;
    }

    public class L2CAP_ConnectReq
    {
        public string cmdName = "L2CAP_ConnectReq";
        public ushort opCodeValue = 0xFC94;
        public ushort connHandle { get; set; } = 0xFFFE;
        /// <summary>
        /// PSM and peerPSM default to the same 0x0080 used by L2CAP_RegisterPsm,
        /// L2CAP_DeregisterPsm, L2CAP_PsmInfo and L2CAP_PsmChannels.
        /// </summary>
        public ushort PSM { get; set; } = 0x0080;
        public ushort peerPSM { get; set; } = 0x0080;
    }

    public class L2CAP_ConnectRsp
    {
        public string cmdName = "L2CAP_ConnectRsp";
        public ushort opCodeValue = 0xFC95;
        public ushort connHandle { get; set; } = 0xFFFE;
        public byte id { get; set; } = 0x00;
        public ConnectResult connectResult { get; set; } = ConnectResult.Success;
    }

    public class L2CAP_FlowCtrlCredit
    {
        public string cmdName = "L2CAP_FlowCtrlCredit";
        public ushort opCodeValue = 0xFC96;
        public ushort CID { get; set; } = 0x0040;
        public ushort peerCredits { get; set; } = 0x0001;
    }

    public class L2CAP_SendData
    {
        public string cmdName = "L2CAP_SendData";
        public ushort opCodeValue = 0xFCF0;
        public ushort CID { get; set; } = 0x0040;
        /// <summary>
        /// The SDU is held as text, not bytes; its default is written as colon-separated two-digit
        /// hex pairs.
        /// </summary>
        public string SDU { get; set; } = "00:00";
    }

    public class L2CAP_RegisterPsm
    {
        public string cmdName = "L2CAP_RegisterPsm";
        public ushort opCodeValue = 0xFCF1;
        public ushort PSM { get; set; } = 0x0080;
        public ushort MTU { get; set; } = 0x0017;
        public ushort initialPeerCredits { get; set; } = 0x0001;
        public ushort peerCreditThreshold { get; set; } = 0x0000;
        public byte maxNumChannels { get; set; } = 0x01;
        public EnableDisable verifySecurity { get; set; } = EnableDisable.Disable;
    }

    public class L2CAP_DeregisterPsm
    {
        public string cmdName = "L2CAP_DeregisterPsm";
        public ushort opCodeValue = 0xFCF2;
        public ushort PSM { get; set; } = 0x0080;
    }

    public class L2CAP_PsmInfo
    {
        public string cmdName = "L2CAP_PsmInfo";
        public ushort opCodeValue = 0xFCF3;
        public ushort PSM { get; set; } = 0x0080;
    }

    public class L2CAP_PsmChannels
    {
        public string cmdName = "L2CAP_PsmChannels";
        public ushort opCodeValue = 0xFCF4;
        public ushort PSM { get; set; } = 0x0080;
    }

    public class L2CAP_ChannelInfo
    {
        public string cmdName = "L2CAP_ChannelInfo";
        public ushort opCodeValue = 0xFCF5;
        public ushort CID { get; set; } = 0x0040;
    }
}
