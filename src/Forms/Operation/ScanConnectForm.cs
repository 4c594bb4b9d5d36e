/*
 * Holds the scan and link controls and the list of found peripherals, with no command logic of its
 * own. DiscoverConnectForm handles its buttons and reads its fields. linkPeripherals and the list
 * box items are kept in the same order, so SelectedPeripheral can map the list box index straight
 * to a peripheral.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BTool.Forms.Operation
{
    /// <summary>
    /// The scan list with its Scan / Cancel / Connect / Terminate buttons, the connection handle
    /// and the PHY controls; DiscoverConnectForm acts on them.
    /// </summary>
    public class ScanConnectForm : Form
    {
        private const string moduleName = "ScanConnectForm";

        /// <summary>
        /// Index plus one is the PHY code shown by PhyName; the index is the choice SetPhy reads
        /// from cbPhy.
        /// </summary>
        public static readonly string[] PhyNames = { "1M", "2M", "Coded" };

        /// <summary>
        /// Parallel to lbPeripherals.Items by index; change both together or SelectedPeripheral
        /// returns the wrong entry.
        /// </summary>
        public List<DiscoverConnectCmn.LinkPeripheral> linkPeripherals = new List<DiscoverConnectCmn.LinkPeripheral>();

        public Button btnScan = new Button { Text = "Scan", Bounds = new Rectangle(5, 5, 80, 25) };
        public Button btnCancel = new Button { Text = "Cancel", Bounds = new Rectangle(90, 5, 80, 25) };
        public Label lblDevicesFound = new Label { Text = "Devices Found: 0", Bounds = new Rectangle(180, 11, 170, 15) };
        public ListBox lbPeripherals = new ListBox { Bounds = new Rectangle(5, 35, 345, 95), IntegralHeight = false };
        public Button btnConnect = new Button { Text = "Connect", Bounds = new Rectangle(5, 135, 80, 25) };
        public Button btnTerminate = new Button { Text = "Terminate", Bounds = new Rectangle(90, 135, 80, 25) };
        /// <summary>
        /// Editable so a handle can be typed as well as chosen; starts at "0x0000".
        /// </summary>
        public ComboBox cbConnHandle = new ComboBox { Text = "0x0000", Bounds = new Rectangle(280, 137, 70, 21) };
        /// <summary>
        /// DropDownList allows only the three names, so SetPhy gets index 0, 1 or 2.
        /// </summary>
        public ComboBox cbPhy = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Bounds = new Rectangle(40, 167, 60, 21) };
        public Button btnReadPhy = new Button { Text = "Read PHY", Bounds = new Rectangle(105, 165, 80, 25) };
        public Button btnSetPhy = new Button { Text = "Set PHY", Bounds = new Rectangle(190, 165, 80, 25) };
        public Label lblPhyInfo = new Label { Text = "Tx PHY: -  Rx PHY: -", Bounds = new Rectangle(5, 196, 345, 15) };

        public ScanConnectForm()
        {
            ClientSize = new Size(355, 215);
            cbPhy.Items.AddRange(PhyNames);
            // A selection exists from the start, so SetPhy does not see -1 unless it is cleared
            // later.
            cbPhy.SelectedIndex = 0;
            Controls.AddRange(new Control[] { btnScan, btnCancel, lblDevicesFound, lbPeripherals, btnConnect, btnTerminate, cbConnHandle,
                cbPhy, btnReadPhy, btnSetPhy, lblPhyInfo,
                new Label { Text = "Conn Handle:", Bounds = new Rectangle(180, 141, 95, 15), TextAlign = ContentAlignment.TopRight },
                new Label { Text = "PHY:", Bounds = new Rectangle(5, 170, 35, 15) } });
        }

        /// <summary>
        /// A peripheral already listed (same address) is not listed again; false then.
        /// </summary>
        public bool AddPeripheral(DiscoverConnectCmn.LinkPeripheral linkPeripheral)
        {
            // Repeats are detected by address alone; a second report with a different address type
            // is still refused.
            if (linkPeripherals.Exists(p => p.addrBDA == linkPeripheral.addrBDA))
            {
                return false;
            }
            linkPeripherals.Add(linkPeripheral);
            // Added in the same step as the list, keeping both in the same order.
            lbPeripherals.Items.Add(linkPeripheral.addrBDA + "  (Address Type " + linkPeripheral.addrType + ")");
            // The label always shows the list's count.
            lblDevicesFound.Text = "Devices Found: " + linkPeripherals.Count;
            return true;
        }

        public void ClearPeripherals()
        {
            linkPeripherals.Clear();
            // Both lists are cleared together, keeping the indexes aligned.
            lbPeripherals.Items.Clear();
            lblDevicesFound.Text = "Devices Found: 0";
        }

        /// <summary>
        /// Null when no peripheral is chosen.
        /// </summary>
        public DiscoverConnectCmn.LinkPeripheral SelectedPeripheral
        {
            // Relies on the list box and linkPeripherals sharing indexes.
            get { return lbPeripherals.SelectedIndex < 0 ? null : linkPeripherals[lbPeripherals.SelectedIndex]; }
        }
    }
}
