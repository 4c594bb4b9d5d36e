namespace BTool
{
    /// <summary>
    /// One command packet on its way to the device: data holds the whole packet, header
    /// included.
    /// </summary>
    public class TxDataOut
    {
        /// <summary>
        /// DiscUuidOnly marks a discovery whose answers only fill the attribute table.
        /// </summary>
        public enum CmdType
        {
            General,
            DiscUuidOnly,
        }

        public string cmdName = string.Empty;
        public ushort cmdOpCode;
        public byte[] data;
        public CmdType cmdType = CmdType.General;
        public object tag;
        public SendCmds.SendCmdResult callback;
    }
}
