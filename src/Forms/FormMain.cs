/*
 * Hosts one DeviceForm per opened serial port, each in its own tab. OpenDevice asks for the port
 * settings and opens the port, then hands the new form only the port's BaseStream; the SerialPort
 * object itself is kept in devicePorts so that CloseDevice can close it after the form. On Load
 * the saved window position is restored and the data set file is read by two readers. On closing,
 * the device tabs go to CloseDevice and the window position is saved to the settings. ShowProgress
 * may be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms
{
    /// <summary>
    /// The main window: opens and closes device windows, reads the data file at start and shows
    /// the progress indicator for the operation forms.
    /// </summary>
    public class FormMain : Form
    {
        private const string moduleName = "FormMain";
        public const string DataSetFileName = "BTool_Dataset.xml";

        public delegate void ShowProgressDelegate(bool enable);

        private CmdLineArgs cmdLineArgs;
        private WinPosition winPosition = new WinPosition();
        private MsgBox msgBox = new MsgBox();
        private TabControl tcDevices = new TabControl();
        private StatusStrip ssMain = new StatusStrip();
        private ToolStripProgressBar tspbProgress = new ToolStripProgressBar();
        /// <summary>
        /// The SerialPort behind each DeviceForm opened by OpenDevice. A form added through
        /// AddDeviceForm by other code has no entry here, so closing it skips the port step.
        /// </summary>
        private Dictionary<DeviceForm, SerialPort> devicePorts = new Dictionary<DeviceForm, SerialPort>();

        public FormMain(CmdLineArgs cmdLineArgs)
        {
            this.cmdLineArgs = cmdLineArgs;
            SharedObjects.mainWin = this;
            Text = "BTool";
            Size = new Size(1000, 720);

            MenuStrip msMain = new MenuStrip();
            ToolStripMenuItem tsmiDevice = new ToolStripMenuItem("&Device");
            tsmiDevice.DropDownItems.Add("&Open Device...", null, (s, e) => OpenDevice());
            tsmiDevice.DropDownItems.Add("&Close Device", null, (s, e) => CloseDevice());
            tsmiDevice.DropDownItems.Add("E&xit", null, (s, e) => Close());
            msMain.Items.Add(tsmiDevice);

            tspbProgress.Style = ProgressBarStyle.Marquee;
            tspbProgress.Visible = false;
            ssMain.Items.Add(tspbProgress);
            tcDevices.Dock = DockStyle.Fill;

            Controls.Add(tcDevices);
            Controls.Add(ssMain);
            Controls.Add(msMain);
            MainMenuStrip = msMain;

            Load += FormMain_Load;
            FormClosing += FormMain_FormClosing;
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            LoadWindowPosition();
            // The data set file is looked up in the application's base directory rather than the
            // current directory, so starting the program from another folder still finds it. Both
            // readers are given the same file.
            string dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DataSetFileName);
            new ConfigXmlDataReader().Read(dataFile);
            new GattUuidXmlDataReader().Read(dataFile);
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            foreach (TabPage tabPage in tcDevices.TabPages)
            {
                CloseDevice(tabPage);
            }
            SaveWindowPosition();
        }

        public void ShowProgress(bool enable)
        {
            if (InvokeRequired)
            {
                // BeginInvoke does not wait, so a worker thread returns before the bar changes.
                // The queued call re-enters ShowProgress on the UI thread, where InvokeRequired is
                // false.
                BeginInvoke(new ShowProgressDelegate(ShowProgress), enable);
                return;
            }
            tspbProgress.Visible = enable;
        }

        private void OpenDevice()
        {
            using (OpenDeviceForm openDeviceForm = new OpenDeviceForm())
            {
                if (openDeviceForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                // With a ReadTimeout of 100 ms, reads on the port's stream stop waiting after 100
                // ms without data instead of blocking.
                SerialPort serialPort = new SerialPort(openDeviceForm.PortName, openDeviceForm.BaudRate)
                {
                    Handshake = openDeviceForm.FlowControl,
                    ReadTimeout = 100,
                };
                try
                {
                    // If Open throws, for example because the port is missing or in use, the user
                    // sees the exception message and no device window or map entry is made.
                    serialPort.Open();
                }
                catch (Exception ex)
                {
                    msgBox.UserMsgBox(this, MsgBox.MsgTypes.Error, "Cannot Open Port " + openDeviceForm.PortName +
                        Environment.NewLine + ex.Message, moduleName);
                    return;
                }
                // The form works on the stream alone. The map entry is what later lets the
                // SerialPort itself be closed.
                DeviceForm deviceForm = new DeviceForm(openDeviceForm.PortName, serialPort.BaseStream);
                devicePorts[deviceForm] = serialPort;
                AddDeviceForm(deviceForm);
            }
        }

        /// <summary>
        /// Shows a device window as a tab of the main window.
        /// </summary>
        public void AddDeviceForm(DeviceForm deviceForm)
        {
            // These are the same steps DeviceForm.AddOperationForm uses to embed a form in a tab.
            // Tag holds the form so that CloseDevice can get it back from the tab. The tab is
            // selected before Show so that the new device is the one in view.
            deviceForm.TopLevel = false;
            deviceForm.FormBorderStyle = FormBorderStyle.None;
            deviceForm.Dock = DockStyle.Fill;
            TabPage tabPage = new TabPage(deviceForm.Text) { Tag = deviceForm };
            tabPage.Controls.Add(deviceForm);
            tcDevices.TabPages.Add(tabPage);
            tcDevices.SelectedTab = tabPage;
            deviceForm.Show();
        }

        private void CloseDevice()
        {
            if (tcDevices.SelectedTab != null)
            {
                CloseDevice(tcDevices.SelectedTab);
            }
        }

        private void CloseDevice(TabPage tabPage)
        {
            // The order matters: the form is closed first, and its OnFormClosed stops the thread
            // manager and disposes the stream. Only then is the SerialPort closed and dropped from
            // the map, and the tab removed.
            DeviceForm deviceForm = (DeviceForm)tabPage.Tag;
            deviceForm.Close();
            SerialPort serialPort;
            if (devicePorts.TryGetValue(deviceForm, out serialPort))
            {
                serialPort.Close();
                devicePorts.Remove(deviceForm);
            }
            tcDevices.TabPages.Remove(tabPage);
        }

        private void LoadWindowPosition()
        {
            // LoadWinPosition gets the saved settings along with the current size, location and
            // state by ref, and gives back the values to use. StartPosition is set to Manual so
            // that the returned location is not replaced by the default placement.
            Properties.Settings settings = Properties.Settings.Default;
            winPosition.SetDisplayDpi(this);
            Size winSize = Size;
            Point winLocation = Location;
            FormWindowState winState = WindowState;
            bool winAdjustment = false;
            winPosition.LoadWinPosition(settings.FormMain_FirstTimeStart, settings.FormMain_Size, settings.FormMain_Location,
                settings.FormMain_WindowState, ref winSize, ref winLocation, ref winState, ref winAdjustment);
            StartPosition = FormStartPosition.Manual;
            Size = winSize;
            Location = winLocation;
            WindowState = winState;
        }

        private void SaveWindowPosition()
        {
            Properties.Settings settings = Properties.Settings.Default;
            // The current settings go in by ref together with the live bounds and RestoreBounds,
            // which are the normal-state bounds while the window is maximised or minimised.
            // Whatever comes back is stored, and FirstTimeStart is cleared so that the next start
            // loads these values.
            Size savSize = settings.FormMain_Size;
            Point savLocation = settings.FormMain_Location;
            FormWindowState savState = settings.FormMain_WindowState;
            winPosition.SaveWinPosition(Size, Location, WindowState, RestoreBounds.Size, RestoreBounds.Location,
                ref savSize, ref savLocation, ref savState);
            settings.FormMain_Size = savSize;
            settings.FormMain_Location = savLocation;
            settings.FormMain_WindowState = savState;
            settings.FormMain_FirstTimeStart = false;
            settings.Save();
        }
    }
}
