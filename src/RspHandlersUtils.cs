using GaldaRo;

namespace BTool
{
    /// <summary>
    /// Event status values of the device interface that the response handlers compare.
    /// </summary>
    public class BLEEventStatus
    {
        public const byte SUCCESS = 0x00;
        public const byte FAILED = 0x01;
        public const byte INVALIDPARAMETER = 0x02;
        public const byte PROCEDURECOMPLETE = 0x1A;
        public const byte USERCANCELED = 0x30;
    }

    public class RspHandlersUtils
    {
        private const string moduleName = "RspHandlersUtils";

        /// <summary>
        /// True for a decoded event; a raw packet (no body) is not a valid response.
        /// </summary>
        public bool CheckValidResponse(HCIReplies hciReplies)
        {
            return hciReplies != null &&
                (hciReplies.hciLeExtEvent != null || hciReplies.hciCommandCompleteEvent != null ||
                 hciReplies.hciCommandStatusEvent != null || hciReplies.hCI_LE_GenericReportEvent != null);
        }

        /// <summary>
        /// Logs the status that the calling handler does not expect and returns false.
        /// </summary>
        public bool UnexpectedRspEventStatus(HCIReplies hciReplies, string callingModuleName)
        {
            SharedObjects.log.Write(callingModuleName + ": Unexpected Event Status 0x" +
                hciReplies.hciLeExtEvent.header.eventStatus.ToString("X2") + " For Event 0x" +
                hciReplies.hciLeExtEvent.header.eventCode.ToString("X4"));
            return false;
        }
    }
}
