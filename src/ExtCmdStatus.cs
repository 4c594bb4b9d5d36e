namespace BTool
{
    /// <summary>
    /// Turns the device's command status event (GAP_HCI_ExtentionCommandStatus) into a callback
    /// carrying the command's opcode and any data.
    /// </summary>
    public class ExtCmdStatus
    {
        private const string moduleName = "ExtCmdStatus";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.GAP_HCI_ExtentionCommandStatus gapHciCmdStat;
        }
        public delegate void ExtCmdStatusDelegate(RspInfo rspInfo);
        public ExtCmdStatusDelegate ExtCmdStatusCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// Every status is reported: a command the device refuses is an answer, not an error here.
        /// Only SUCCESS gives success true, and no status is logged as unexpected.
        /// </summary>
        public bool GetExtCmdStatus(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (hciLeExtEvent.gapHciCmdStat != null)
                {
                    dataFound = true;

                    switch (header.eventStatus)
                    {
                        case BLEEventStatus.SUCCESS:
                            SendRspCallback(hciReplies, true);
                            break;

                        default:
                            SendRspCallback(hciReplies, false);
                            break;
                    }
                }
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
            if (this.ExtCmdStatusCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.gapHciCmdStat = hciReplies.hciLeExtEvent.gapHciCmdStat;

                ExtCmdStatusCallback(rspInfo);
            }
        }
    }
}
