/*
 * Holds parameter sets for UTIL commands, each with a display name and fixed opcode. The MISC
 * namespace adds two commands whose opcode comes from user text instead of a fixed value.
 */
namespace HCICmds.UTIL
{
    public class UTIL_NVRead
    {
        public string cmdName = "UTIL_NVRead";
        public ushort opCodeValue = 0xFE81;
        public byte nvId { get; set; } = 0x80;
        /// <summary>
        /// Defaults to one byte.
        /// </summary>
        public byte nvDataLen { get; set; } = 0x01;
    }

    public class UTIL_NVWrite
    {
        public string cmdName = "UTIL_NVWrite";
        public ushort opCodeValue = 0xFE82;
        public byte nvId { get; set; } = 0x80;
        public byte nvDataLen { get; set; } = 0x01;
        /// <summary>
        /// nvData is text; its default of one hex pair matches the default nvDataLen of 1.
        /// </summary>
        public string nvData { get; set; } = "00";
    }

    public class UTIL_ForceBoot
    {
        public string cmdName = "UTIL_ForceBoot";
        public ushort opCodeValue = 0xFE83;
    }
}

namespace HCICmds.MISC
{
    /// <summary>
    /// Any command: SendCmds parses opCode into opCodeValue before sending.
    /// </summary>
    public class MISC_GenericCommand
    {
        public string cmdName = "MISC_GenericCommand";
        public ushort opCodeValue = 0x0000;
        public string opCode { get; set; } = "0x0000";
        /// <summary>
        /// dataLength is set separately from data and is not derived from it here.
        /// </summary>
        public byte dataLength { get; set; } = 0x00;
        public string data { get; set; } = "00:00";
    }

    /// <summary>
    /// A whole HCI packet as typed; its opcode is read from bytes 1 and 2.
    /// </summary>
    public class MISC_RawTxMessage
    {
        public string cmdName = "MISC_RawTxMessage";
        public ushort opCodeValue = 0x0000;
        public string message { get; set; } = "01:00:00:00";
    }
}
