/*
 * Checks a decoded HCI reply for an ATT handle value notification and passes it to
 * AttHandleValueNotificationCallback, if one is set. GetATT_HandleValueNotification turns the
 * header status into a success flag, and SendRspCallback builds an RspInfo holding the header and
 * the notification. Each matching reply causes at most one callback: true for SUCCESS, or false
 * when the status check returns false.
 */
namespace BTool
{
    /// <summary>
    /// Turns an ATT handle value notification into a callback carrying the handle and value.
    /// </summary>
    public class AttHandleValueNotification
    {
        private const string moduleName = "AttHandleValueNotification";

        public struct RspInfo
        {
            public bool success;
            public BTool.HCIReplies.HCI_LE_ExtEvent.Header header;
            public BTool.HCIReplies.HCI_LE_ExtEvent.ATT_HandleValueNotification aTT_HandleValueNotification;
        }
        public delegate void AttHandleValueNotificationDelegate(RspInfo rspInfo);
        public AttHandleValueNotificationDelegate AttHandleValueNotificationCallback = null;

        private BTool.RspHandlersUtils rspHdlrsUtils = new BTool.RspHandlersUtils();

        /// <summary>
        /// Only status SUCCESS is expected. Any other status is logged and reported with success false.
        /// </summary>
        public bool GetATT_HandleValueNotification(HCIReplies hciReplies, ref bool dataFound)
        {
            bool retVal = true;
            dataFound = false;

            // The validity result is kept by the assignment. A reply that fails it returns false
            // and fires nothing, with dataFound left false.
            if (retVal = rspHdlrsUtils.CheckValidResponse(hciReplies))
            {
                HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
                HCIReplies.HCI_LE_ExtEvent.ATT_HandleValueNotification aTT_HandleValueNotification = hciLeExtEvent.attHandleValueNotification;
                HCIReplies.HCI_LE_ExtEvent.Header header = hciLeExtEvent.header;
                if (aTT_HandleValueNotification != null)
                {
                    // This is set before the status is looked at, so the caller can tell that the
                    // reply was a notification whatever its status.
                    dataFound = true;

                    switch (header.eventStatus)
                    {
                        case BLEEventStatus.SUCCESS:
                            SendRspCallback(hciReplies, true);
                            break;
                        default:
                            retVal = rspHdlrsUtils.UnexpectedRspEventStatus(hciReplies, moduleName);
                            break;
                    }
                }
            }
            // retVal false together with dataFound true happens only after the default branch.
            // Both operands of & are evaluated, with the same result as &&.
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
            // Without a subscriber the notification is still checked but not passed on. A
            // subscriber runs on the calling thread, inside GetATT_HandleValueNotification.
            if (this.AttHandleValueNotificationCallback != null)
            {
                RspInfo rspInfo = new RspInfo();

                rspInfo.success = success;
                rspInfo.header = hciReplies.hciLeExtEvent.header;
                rspInfo.aTT_HandleValueNotification = hciReplies.hciLeExtEvent.attHandleValueNotification;

                AttHandleValueNotificationCallback(rspInfo);
            }
        }
    }
}
