namespace BTool
{
    /// <summary>
    /// Codes of the device interface that the OAD download compares against.
    /// </summary>
    public class Ccodes
    {
        /// <summary>
        /// Requests are ATT PDU opcodes (an ATT error response names them by these); a response
        /// is its vendor event opcode.
        /// </summary>
        public enum ATT : ushort
        {
            ATT_ExchangeMTUReq = 0x02,
            ATT_FindInfoReq = 0x04,
            ATT_FindByTypeValueReq = 0x06,
            ATT_WriteReq = 0x12,
            ATT_PrepareReq = 0x16,
            ATT_ExecuteReq = 0x18,
            ATT_FindInfoRsp = 0x0505,
        }

        public enum GATT : ushort
        {
            GATT_WriteNoRsp = 0xFDB6,
        }
    }
}
