/*
 * Passes the data length change event from a generic LE report reply to up to two listeners.
 * GetHCI_LeSetDataLengthChangeRsp validates the reply and, if it is valid, calls SendRspCallback.
 * That method builds one RspInfo holding the change event and hands the same struct first to
 * LeSetDataLengthChangeRspCallback and then to LeSetDataLengthChangeRspCallback2.
 */
namespace BTool
{
    public class LeSetDataLengthChangeRsp
    {
        private const string moduleName = "LeSetDataLengthChangeRsp";

        public struct RspInfo
        {
            public HCIReplies.HCI_LE_GenericReportEvent.HCI_LE_SetLengthChangeEvent leSetDataLengthChangeRsp;
        }
        public delegate void LeSetDataLengthChangeRspDelegate(RspInfo rspInfo);
        public LeSetDataLengthChangeRspDelegate LeSetDataLengthChangeRspCallback = null;
        /// <summary>
        /// Independent of the first callback: either, both or neither may be set, and each one that
        /// is set receives the event.
        /// </summary>
        public LeSetDataLengthChangeRspDelegate LeSetDataLengthChangeRspCallback2 = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetHCI_LeSetDataLengthChangeRsp(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                SendRspCallback(hciReplies, true);
            }
            if (!retVal & dataFound)
            {
                SendRspCallback(hciReplies, false);
            }
            return retVal;
        }

        private void SendRspCallback(
            HCIReplies hciReplies,
            bool success
            )
        {
            // Built before the null checks, so it is filled even when no listener is attached.
            RspInfo rspInfo = new RspInfo();

            rspInfo.leSetDataLengthChangeRsp = hciReplies.hCI_LE_GenericReportEvent.hCI_LE_SetLengthChangeEvent;

            if (this.LeSetDataLengthChangeRspCallback != null)
            {
                LeSetDataLengthChangeRspCallback(rspInfo);
            }
            // As with LeSetDataLengthRsp, Callback2 is delivered on its own.
            if (this.LeSetDataLengthChangeRspCallback2 != null)
            {
                LeSetDataLengthChangeRspCallback2(rspInfo);
            }
        }
    }
}
