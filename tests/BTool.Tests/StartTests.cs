/*
 * Checks start-up data handling: the shipped data file is read by the config and GATT UUID
 * readers, edited copies test a wrong version and an out-of-range value, and further tests cover
 * hex-string parsing and the DPI handling of saved window positions. The tests change process-wide
 * state (the attribute dictionary, column widths, the DPI), which the UI collection and the
 * finally blocks keep from leaking into other tests.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using GaldaRo;
using Xunit;

namespace BTool.Tests
{
    [Collection("UI")]
    public class StartTests
    {
        /// <summary>
        /// The shipped data file in the output directory; tests that need other contents work on a
        /// temp copy.
        /// </summary>
        private static readonly string dataFile = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Forms.FormMain.DataSetFileName);

        [Fact]
        public void ShippedDataFileIsReadAsFormMainReadsIt()
        {
            Assert.True(new ConfigXmlDataReader().Read(dataFile));
            Assert.True(new GattUuidXmlDataReader().Read(dataFile));
            // AttrUuid.dict is guarded by the dictAccess mutex, which is released in finally even
            // when an assertion fails.
            AttrUuid.dictAccess.WaitOne();
            try
            {
                Assert.Equal("Primary Service", AttrUuid.dict["2800"].uuidDesc);
                Assert.True(AttrUuid.dict.ContainsKey("2902"));
            }
            finally
            {
                AttrUuid.dictAccess.ReleaseMutex();
            }
        }

        /// <summary>
        /// Copies the data file with one text replaced. If the from string is not present, the copy
        /// is left unchanged, and a test that expects a change fails.
        /// </summary>
        private static string WithText(string from, string to)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, File.ReadAllText(dataFile).Replace(from, to));
            return file;
        }

        [Fact]
        public void WrongVersionIsRefusedWithAMessage()
        {
            string file = WithText("<version>1.00.01</version>", "<version>9.99.99</version>");
            bool read = true;
            int boxes = TestSupport.ClosingMsgBoxes(() => read = new ConfigXmlDataReader().Read(file));
            Assert.False(read);
            Assert.Equal(1, boxes);
        }

        [Fact]
        public void ValueOutOfRangeFallsBackToItsDefault()
        {
            string file = WithText("<key_width>70</key_width>", "<key_width>99999</key_width>");
            // Set to 1 first so the check shows that the reader wrote the default of 70, rather
            // than an earlier value staying in place.
            AttrData.columns.keyWidth = 1;
            TestSupport.ClosingMsgBoxes(() => new GattUuidXmlDataReader().Read(file));
            Assert.Equal(70, AttrData.columns.keyWidth);
        }

        [Fact]
        public void BadHexStringGivesNoBytes()
        {
            DataUtils dataUtils = new DataUtils();
            Assert.Equal(new byte[] { 0x01, 0xAB }, dataUtils.GetHexBytes("01 AB", null));
            // One bad pair makes the whole result null, and the three digits of "0A1" give null
            // too.
            Assert.Null(dataUtils.GetHexBytes("01 XY", null));
            Assert.Null(dataUtils.GetBytesFromString("0A1"));
        }

        [Fact]
        public void WindowComesBackAtItsSizeAbove96Dpi()
        {
            // The private static DPI is set to 144, 1.5 times 96, and put back to BaseDpi in
            // finally.
            WinPosition.Dpi dpi = (WinPosition.Dpi)typeof(WinPosition).GetField("dpi", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            dpi.x = dpi.y = 144;
            try
            {
                WinPosition winPosition = new WinPosition();
                Size savSize = Size.Empty, winSize = Size.Empty;
                Point savLocation = Point.Empty, winLocation = Point.Empty;
                FormWindowState savState = FormWindowState.Normal, winState = FormWindowState.Normal;
                bool winAdjustment = false;
                winPosition.SaveWinPosition(new Size(300, 210), new Point(30, 60), FormWindowState.Normal, Size.Empty, Point.Empty, ref savSize, ref savLocation, ref savState);
                // Saving at this DPI and loading again must give back the size and location first
                // passed in.
                winPosition.LoadWinPosition(false, savSize, savLocation, savState, ref winSize, ref winLocation, ref winState, ref winAdjustment);
                Assert.Equal(new Size(300, 210), winSize);
                Assert.Equal(new Point(30, 60), winLocation);
            }
            finally
            {
                dpi.x = dpi.y = WinPosition.BaseDpi;
            }
        }
    }
}
