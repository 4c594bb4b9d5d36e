using System.Windows.Forms;
using BTool.Forms.Operation;
using GaldaRo;

namespace BTool.Forms
{
    public partial class DeviceForm
    {
        public OverTheAirDownloadForm overTheAirDownloadForm;

        partial void InitOverTheAirDownload()
        {
            overTheAirDownloadForm = new OverTheAirDownloadForm(this);
            overTheAirDownloadForm.DisplayMsgCallback = DisplayMsg;
            FormMain formMain = SharedObjects.mainWin as FormMain;
            if (formMain != null)
            {
                overTheAirDownloadForm.ShowProgressCallback = formMain.ShowProgress;
            }
            AddOperationForm("Over The Air Download", overTheAirDownloadForm);
        }

        /// <summary>
        /// Called on the reading thread as each event arrives, so a download that waits in a
        /// handler still hears at once that its link dropped.
        /// </summary>
        public void ProcessLinkEvent(HCIReplies hciReplies)
        {
            HCIReplies.HCI_LE_ExtEvent ext = hciReplies.hciLeExtEvent;
            if (ext != null && ext.gapTerminateLink != null && ext.header.eventStatus == BLEEventStatus.SUCCESS)
            {
                overTheAirDownloadForm.oadDownload?.OnDeviceDisconnect(ext.gapTerminateLink.connHandle);
            }
        }

        /// <summary>
        /// A new link's handle goes to the tab.
        /// </summary>
        partial void OverTheAirDownloadEvent(HCIReplies hciReplies)
        {
            HCIReplies.HCI_LE_ExtEvent ext = hciReplies.hciLeExtEvent;
            if (ext != null && ext.gapEstablishLink != null && ext.header.eventStatus == BLEEventStatus.SUCCESS && IsHandleCreated)
            {
                string handle = "0x" + ext.gapEstablishLink.connHandle.ToString("X4");
                BeginInvoke(new MethodInvoker(() => overTheAirDownloadForm.UpdateConnHandles(handle)));
            }
        }
    }
}
