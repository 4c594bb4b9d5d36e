
/*
 * Plain mutable record of one packet's type, opcodes, length, payload bytes and time text.
 */
namespace BTool
{
    public class RxDataIn
    {
        public byte packetType;
        public ushort cmdOpCode;
        public ushort eventOpCode;
        public ushort length;
        public byte[] data;
        /// <summary>
        /// Starts empty, unlike data, which stays null until assigned.
        /// </summary>
        public string time = string.Empty;
    }

}
