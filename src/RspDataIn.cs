/*
 * Routes each decoded reply to exactly one response handler. ProcessHciReplies checks three
 * alternative containers in a fixed order: the LE extension event, then the LE generic report
 * event, then the command complete event. Within the first container present, it picks the first
 * non-null sub-event in a fixed order. Each handler is a field created once with this object, so
 * any state a handler keeps carries over from one reply to the next. The chosen handler receives
 * the whole HCIReplies plus a flag passed by reference.
 */
namespace BTool
{
    /// <summary>
    /// One object per response handler; each decoded event goes to the Get... method of the
    /// handler of its kind.
    /// </summary>
    public class RspDataIn
    {
        private const string moduleName = "RspDataIn";

        /// <summary>
        /// Created once and reused for every reply; these fields are public, so code outside the
        /// class reaches these same instances.
        /// </summary>
        public AttErrorRsp attErrorRsp = new AttErrorRsp();
        public AttExchangeMTURsp attExchangeMTURsp = new AttExchangeMTURsp();
        public AttExecuteWriteRsp attExecuteWriteRsp = new AttExecuteWriteRsp();
        public AttFindByTypeValueRsp attFindByTypeValueRsp = new AttFindByTypeValueRsp();
        public AttFindInfoRsp attFindInfoRsp = new AttFindInfoRsp();
        public AttHandleValueNotification attHandleValueNotification = new AttHandleValueNotification();
        public AttPrepareWriteRsp attPrepareWriteRsp = new AttPrepareWriteRsp();
        public AttWriteRsp attWriteRsp = new AttWriteRsp();
        public ExtCmdStatus extCmdStatus = new ExtCmdStatus();
        public GapAuthenticationCompleteRsp gapAuthenticationCompleteRsp = new GapAuthenticationCompleteRsp();
        public GapEstablishLinkRsp gapEstablishLinkRsp = new GapEstablishLinkRsp();
        public GapPassKeyNeeded gapPassKeyNeededRsp = new GapPassKeyNeeded();
        public LeReadRemoteUsedFeaturesRsp leReadRemoteUsedFeaturesRsp = new LeReadRemoteUsedFeaturesRsp();
        public LeSetDataLengthChangeRsp leSetDataLengthChangeRsp = new LeSetDataLengthChangeRsp();
        public LeSetDataLengthRsp leSetDataLengthRsp = new LeSetDataLengthRsp();

        public void ProcessHciReplies(HCIReplies hciReplies)
        {
            // Starts false for each reply and is handed by reference to whichever handler runs.
            bool dataFound = false;
            // hciReplies must not be null: its fields are read here before any check.
            HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
            HCIReplies.HCI_LE_GenericReportEvent leEvent = hciReplies.hCI_LE_GenericReportEvent;

            // The extension event takes precedence. When it is present, the generic report and
            // command complete branches are never tried, even if they are also set.
            if (hciLeExtEvent != null)
            {
                // In the else-if chain only the first non-null sub-event is handled. For example,
                // a reply with both attErrorRsp and attWriteRsp set goes only to the error
                // handler. Reordering these tests changes which handler wins.
                if (hciLeExtEvent.attErrorRsp != null)
                    attErrorRsp.GetATT_ErrorRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attExchangeMTURsp != null)
                    attExchangeMTURsp.GetATT_ExchangeMTURsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attExecuteWriteRsp != null)
                    attExecuteWriteRsp.GetATT_ExecuteWriteRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attFindByTypeValueRsp != null)
                    attFindByTypeValueRsp.GetATT_FindByTypeValueRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attFindInfoRsp != null)
                    attFindInfoRsp.GetATT_FindInfoRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attHandleValueNotification != null)
                    attHandleValueNotification.GetATT_HandleValueNotification(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attPrepareWriteRsp != null)
                    attPrepareWriteRsp.GetATT_PrepareWriteRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.attWriteRsp != null)
                    attWriteRsp.GetATT_WriteRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.gapHciCmdStat != null)
                    extCmdStatus.GetExtCmdStatus(hciReplies, ref dataFound);
                else if (hciLeExtEvent.gapAuthenticationComplete != null)
                    gapAuthenticationCompleteRsp.GetGAP_AuthenticationCompleteRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.gapEstablishLink != null)
                    gapEstablishLinkRsp.GetGAP_EstablishLinkRsp(hciReplies, ref dataFound);
                else if (hciLeExtEvent.gapPasskeyNeeded != null)
                    gapPassKeyNeededRsp.GetGAP_PassKeyNeededRsp(hciReplies, ref dataFound);
            }
            else if (leEvent != null)
            {
                // Only the remote-features report and the data-length-change report are routed;
                // any other generic report reaches no handler.
                if (leEvent.hCI_LE_ReadRemoteUsedFeautresEvent != null)
                    leReadRemoteUsedFeaturesRsp.GetHCILeReadUsedFeaturesRsp(hciReplies, ref dataFound);
                else if (leEvent.hCI_LE_SetLengthChangeEvent != null)
                    leSetDataLengthChangeRsp.GetHCI_LeSetDataLengthChangeRsp(hciReplies, ref dataFound);
            }
            else if (hciReplies.hciCommandCompleteEvent?.lE_SetDataLengthRsp != null)
            {
                // The null-conditional operator lets a missing command complete event fall through
                // without error. A reply that matches none of the branches reaches no handler.
                leSetDataLengthRsp.GetHCI_LeSetDataLengthRsp(hciReplies, ref dataFound);
            }
        }
    }
}
