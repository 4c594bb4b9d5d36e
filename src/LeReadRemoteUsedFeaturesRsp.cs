/*
 * Forwards the remote used-features report from a generic LE report event to
 * LeReadUsedFeaturesRspCallback. GetHCILeReadUsedFeaturesRsp validates the reply with
 * RspHandlersUtils and, when it is valid, calls SendRspCallback without checking any status field.
 */
namespace BTool
{
    public class LeReadRemoteUsedFeaturesRsp
    {
        private const string moduleName = "LeReadRemoteUsedFeaturesRsp";

        public struct RspInfo
        {
            public HCIReplies.HCI_LE_GenericReportEvent.HCI_LE_ReadRemoteUsedFeautresEvent leReadUsedFeaturesRsp;
        }
        public delegate void LeReadUsedFeaturesRspDelegate(RspInfo rspInfo);
        public LeReadUsedFeaturesRspDelegate LeReadUsedFeaturesRspCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        public bool GetHCILeReadUsedFeaturesRsp(HCIReplies hciReplies, ref bool dataFound)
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
            // Returns the validation result, so false means the reply was rejected and no callback
            // ran.
            return retVal;
        }

        private void SendRspCallback(
            HCIReplies hciReplies,
            bool success
            )
        {
            if (this.LeReadUsedFeaturesRspCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                // Only the used-features event is copied; the listener gets no header or status,
                // just this event object.
                rspInfo.leReadUsedFeaturesRsp = hciReplies.hCI_LE_GenericReportEvent.hCI_LE_ReadRemoteUsedFeautresEvent;

                LeReadUsedFeaturesRspCallback(rspInfo);
            }
        }
    }
}
