using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GaldaRo;

namespace BTool
{
    /// <summary>
    /// What the device was last set up as: its role and its address.
    /// </summary>
    public struct DeviceInfoCfg
    {
        public byte profileRole;
        public string bdAddressStr;
    }
}

namespace BTool.Forms
{
    /// <summary>
    /// The device window: the operation tabs on the left, the message log on the right, and the
    /// threads that talk to the device on its port.
    /// </summary>
    public partial class DeviceForm : Form
    {
        private const string moduleName = "DeviceForm";

        public delegate void DisplayMsgDelegate(SharedAppObjs.MsgType msgType, string msg);

        public SendCmds sendCmds;
        public ThreadMgr threadMgr;
        public DeviceInfoCfg devInfoCfg;
        public DeviceInfoCfg tmpDevInfoCfg;

        public string portName;
        private Stream port;

        protected SplitContainer scMain = new SplitContainer();
        protected SplitContainer scRight = new SplitContainer();
        protected TabControl tcOperations = new TabControl();
        protected RichTextBox rtbMsgLog = new RichTextBox();

        private readonly object msgLock = new object();
        private readonly Queue<string> pendingMsgs = new Queue<string>();
        // Shows the pending messages and the attribute list in batches, so a flood of events
        // leaves the UI free.
        private readonly Timer msgTimer = new Timer { Interval = 100 };

        public DeviceForm(string portName, Stream port)
        {
            this.portName = portName;
            this.port = port;
            Text = portName;
            InitializeLayout();
            InitAttrData();
            InitDiscoverConnect();
            InitAdvancedCommands();
            InitOverTheAirDownload();

            sendCmds = new SendCmds(this);
            sendCmds.DisplayMsgCallback = DisplayMsg;
            threadMgr = new ThreadMgr(this, port);
            threadMgr.Start();
        }

        // Each operation tab and the attribute list are set up in a part of their own.
        partial void InitAttrData();
        partial void InitDiscoverConnect();
        partial void InitAdvancedCommands();
        partial void InitOverTheAirDownload();

        private void InitializeLayout()
        {
            Size = new Size(1000, 680);
            scMain.Dock = DockStyle.Fill;
            scRight.Dock = DockStyle.Fill;
            scRight.Orientation = Orientation.Horizontal;
            scRight.Panel2Collapsed = true;
            tcOperations.Dock = DockStyle.Fill;
            rtbMsgLog.Dock = DockStyle.Fill;
            rtbMsgLog.ReadOnly = true;
            rtbMsgLog.Font = new Font(FontFamily.GenericMonospace, 8.25f);
            scMain.Panel1.Controls.Add(tcOperations);
            scMain.Panel2.Controls.Add(scRight);
            scRight.Panel1.Controls.Add(rtbMsgLog);
            Controls.Add(scMain);
            msgTimer.Tick += (s, e) => ShowPendingMsgs();
            msgTimer.Start();
            Load += (s, e) =>
            {
                scMain.SplitterDistance = Math.Max(scMain.Width - 500, scMain.Width / 2);
                scRight.SplitterDistance = scRight.Height / 2;
            };
        }

        /// <summary>
        /// Puts an operation form into its own tab of the device window.
        /// </summary>
        public void AddOperationForm(string title, Form form)
        {
            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
            TabPage tabPage = new TabPage(title);
            tabPage.Controls.Add(form);
            tcOperations.TabPages.Add(tabPage);
            // Shown once its tab is shown, so that the form gets Load before Shown.
            tabPage.VisibleChanged += (s, e) => form.Visible |= tabPage.Visible;
            // Closed with the device window, so that a form once shown gets its own FormClosing.
            FormClosed += (s, e) => form.Close();
        }

        /// <summary>
        /// Writes a time-stamped line to the message log and to the log file; any thread may
        /// call it.
        /// </summary>
        public void DisplayMsg(SharedAppObjs.MsgType msgType, string msg)
        {
            string line = "[" + DateTime.Now.ToString("HH:mm:ss.fff") + "] " + msgType + ": " + msg.TrimEnd() + Environment.NewLine;
            SharedObjects.log.Write(line);
            lock (msgLock)
            {
                pendingMsgs.Enqueue(line);
            }
        }

        private void ShowPendingMsgs()
        {
            StringBuilder text = new StringBuilder();
            lock (msgLock)
            {
                // Some 2,000 characters a tick: under Mono the log box takes about 25 us a character.
                while (pendingMsgs.Count > 0 && text.Length < 2000)
                {
                    text.Append(pendingMsgs.Dequeue());
                }
            }
            if (text.Length > 0)
            {
                rtbMsgLog.AppendText(text.ToString());
                rtbMsgLog.ScrollToCaret();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            msgTimer.Dispose();
            threadMgr.Stop();
            port.Dispose();
            base.OnFormClosed(e);
        }
    }
}
