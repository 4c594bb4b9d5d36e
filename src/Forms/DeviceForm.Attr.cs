using System;
using System.Collections.Generic;

namespace BTool.Forms
{
    /// <summary>
    /// The received events: the attribute list, the open links and the pairings they feed.
    /// </summary>
    public partial class DeviceForm
    {
        public AttrData attrData;
        private volatile bool attrViewStale = true;

        /// <summary>
        /// Replaced, never changed in place, so a reader may walk the list it holds.
        /// </summary>
        public List<ConnectInfo> connectInfoList = new List<ConnectInfo>();

        /// <summary>
        /// Keyed by the peer's address: the authenticate command sent, that address, and the
        /// completed authentication (bdAddr and addrType give the identity to reconnect to).
        /// </summary>
        public Dictionary<string, Tuple<HCICmds.GAP.GAP_Authenticate, string, GapAuthenticationCompleteRsp.RspInfo>> pastPairingInfo =
            new Dictionary<string, Tuple<HCICmds.GAP.GAP_Authenticate, string, GapAuthenticationCompleteRsp.RspInfo>>();

        partial void InitAttrData()
        {
            attrData = new AttrData(this);
            scRight.Panel2.Controls.Add(attrData.listView);
            scRight.Panel2Collapsed = false;
            // Refilled at most once a tick of the message timer, however many events arrive.
            msgTimer.Tick += (s, e) =>
            {
                if (attrViewStale)
                {
                    attrViewStale = false;
                    attrData.UpdateView();
                }
            };
        }

        // Implemented by the Discover/Connect part; called for every decoded event.
        partial void DiscoverConnectEvent(HCIReplies hciReplies);
        partial void OverTheAirDownloadEvent(HCIReplies hciReplies);

        /// <summary>
        /// Runs on the receive thread for every received event: the tables first, so that the
        /// handlers' callbacks see them, then the handlers, then the Discover/Connect tab.
        /// </summary>
        public void ProcessHciReplies(HCIReplies hciReplies)
        {
            HCIReplies.HCI_LE_ExtEvent hciLeExtEvent = hciReplies.hciLeExtEvent;
            if (hciLeExtEvent != null && hciLeExtEvent.header.eventStatus == BLEEventStatus.SUCCESS)
            {
                if (hciLeExtEvent.gapEstablishLink != null)
                {
                    HCIReplies.HCI_LE_ExtEvent.GAP_EstablishLink link = hciLeExtEvent.gapEstablishLink;
                    List<ConnectInfo> list = connectInfoList.FindAll(c => c.handle != link.connHandle);
                    list.Add(new ConnectInfo { handle = link.connHandle, addrType = link.devAddrType, bDA = link.devAddr });
                    connectInfoList = list;
                }
                else if (hciLeExtEvent.gapTerminateLink != null)
                {
                    connectInfoList = connectInfoList.FindAll(c => c.handle != hciLeExtEvent.gapTerminateLink.connHandle);
                }
                else if (hciLeExtEvent.gapAuthenticationComplete != null)
                {
                    AddPairingInfo(hciLeExtEvent);
                }
            }
            if (attrData.AddReply(hciReplies))
            {
                attrViewStale = true;
            }
            threadMgr.rspDataIn.ProcessHciReplies(hciReplies);
            DiscoverConnectEvent(hciReplies);
            OverTheAirDownloadEvent(hciReplies);
        }

        /// <summary>
        /// Without identity information the link's own address is the one to reconnect to.
        /// </summary>
        private void AddPairingInfo(HCIReplies.HCI_LE_ExtEvent hciLeExtEvent)
        {
            HCIReplies.HCI_LE_ExtEvent.GAP_AuthenticationComplete auth = hciLeExtEvent.gapAuthenticationComplete;
            ConnectInfo connectInfo = connectInfoList.Find(c => c.handle == auth.connHandle);
            if (connectInfo != null)
            {
                GapAuthenticationCompleteRsp.RspInfo rspInfo = new GapAuthenticationCompleteRsp.RspInfo();
                rspInfo.success = true;
                rspInfo.header = hciLeExtEvent.header;
                rspInfo.bdAddr = auth.idInfo_enable != 0 ? auth.idInfo_BdAddr : new DeviceFormUtils().String2BDA_LSBMSB(connectInfo.bDA);
                rspInfo.addrType = (HCICmds.GAP.PeerAddrTypes)(auth.idInfo_enable != 0 ? auth.idInfo_addrType : connectInfo.addrType);
                pastPairingInfo[connectInfo.bDA] = Tuple.Create(GAP_Authenticate, connectInfo.bDA, rspInfo);
            }
        }
    }
}
