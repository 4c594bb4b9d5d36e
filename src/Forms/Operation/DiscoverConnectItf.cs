/*
 * Declares what a discovery and connection panel must offer. Callers can hand it delegates for
 * progress and messages, read or change its status, and reach its connection settings and scan
 * forms. They can also load and save values, apply connection parameters, add peripherals and
 * report PHY read, set and update results.
 */
namespace BTool.Forms.Operation
{
    internal interface DiscoverConnectItf
    {
        /// <summary>
        /// Write-only, so callers can supply the delegate but cannot read it back through this
        /// interface.
        /// </summary>
        FormMain.ShowProgressDelegate ShowProgressCallback
        {
            set;
        }

        DeviceForm.DisplayMsgDelegate DisplayMsgCallback
        {
            set;
        }

        DiscoverConnectCmn.Status status
        {
            get;
            set;
        }

        ConnectionSettingsForm connectionSettingsForm
        {
            get;
        }

        ScanConnectForm scanConnectForm
        {
            get;
        }

        void LoadValues();
        void SaveValues();
        void UpdateConnHandles(string newConnHandle);

        void SetMinConnIntValue(uint value);
        void SetMaxConnIntValue(uint value);
        void SetPeripheralLatencyValue(uint value);
        void SetSupervisionTimeoutValue(uint value);

        void SetMinConnInt(uint interval);
        void SetMaxConnInt(uint interval);
        void SetPeripheralLatency(uint latency);
        void SetSupervisionTimeout(uint timeout);
        void AddPeripheralDevice(DiscoverConnectCmn.LinkPeripheral linkPeripheral);
        void GetConnectionParameters();
        void UserInputControl();
        /// <summary>
        /// Returns a flag that callers can test after loading the user connection settings.
        /// </summary>
        bool LoadUserConnectionSettings();
        void ConnectionNotify(string bdAddress);
        /// <summary>
        /// Takes the PHY reply and a separate status byte.
        /// </summary>
        void DisplayReadPhyInfo(HCIReplies.HCI_CommandCompleteEvent.LE_ReadPhyRsp readPhyRsp, byte status);
        void DisplaySetPhyInfo(byte status);
        void DisplayHCI_LE_PhyUpdateCompleteEvent(HCIReplies.HCI_LE_GenericReportEvent.HCI_LE_PhyUpdateCompleteEvent phyUpdate);
    }
}
