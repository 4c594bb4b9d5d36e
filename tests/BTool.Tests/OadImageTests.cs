/*
 * Exercises the OAD image handling. Sample files are read the way the tab reads them (AutoDetect,
 * then Read), written back through ImageFile and ImageHdrUtils, checked for CRC and ECDSA
 * signature, and converted from Intel HEX text through Hex2Bin. Other tests open a DeviceForm to
 * see how the OAD tab restores its file name and external-flash choice through the program's
 * Settings; they reset those settings in finally blocks because one settings object is shared by
 * every test. TimeoutTimer is timed with real sleeps. A message box during a step that must not
 * raise one fails the test through NoMsgBox instead of hanging it.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BTool;
using BTool.Oad;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Xunit;

namespace BTool.Tests
{
    /// <summary>
    /// Image files of the OAD tab (Data/: bim.bin, the same as bim.hex, bim_secure.bin signed with
    /// the default key, mcuboot.bin), and the download's timeout timer.
    /// </summary>
    [Collection("UI")]
    public class OadImageTests
    {
        private static string DataFile(string name)
        {
            // Sample images sit in a Data folder under the output directory.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name);
        }

        private static string KeyFile(string name)
        {
            // Key files are looked up in the output directory itself, not in Data.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        // Reads as the tab does: AutoDetect, then Read.
        private static IImage ReadImage(string path)
        {
            IImage image = null;
            bool read = false;
            NoMsgBox(() =>
            {
                ImageFile imageFile = new ImageFile(null);
                image = imageFile.AutoDetect(path);
                // Read is tried only when AutoDetect found a type; a null from AutoDetect leaves
                // read false and fails the assertion below.
                read = (image != null) && imageFile.Read(path, ref image);
            });
            Assert.True(read);
            return image;
        }

        /// <summary>
        /// Serializes an image's header with ImageHdrUtils.Write. With excludeFieldsForResign set
        /// to true, the result is the data that the stored signature verifies over, as the
        /// signature test uses it.
        /// </summary>
        private static byte[] ToBytes(Image image, bool excludeFieldsForResign)
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                bool written = false;
                NoMsgBox(() => written = new ImageHdrUtils(null).Write(bw, image, string.Empty, excludeFieldsForResign));
                Assert.True(written);
                bw.Flush();
                return ms.ToArray();
            }
        }

        // The program's own settings, internal to it.
        private static SettingsBase Settings => (SettingsBase)typeof(Forms.DeviceForm).Assembly.GetType("BTool.Properties.Settings").GetProperty("Default").GetValue(null);

        private static void ShowOadTab(Forms.DeviceForm devForm)
        {
            // The OAD form's parent is its TabPage, and that page's parent is the TabControl.
            // Selecting the page and pumping messages with DoEvents lets the tab's selection
            // handling run before the caller reads its controls.
            TabPage tabPage = (TabPage)devForm.overTheAirDownloadForm.Parent;
            ((TabControl)tabPage.Parent).SelectedTab = tabPage;
            Application.DoEvents();
        }

        // A message box means a fault; it is closed so that the test fails instead of hanging.
        private static void NoMsgBox(Action action)
        {
            // ClosingMsgBoxes returns how many boxes it closed while action ran; any count other
            // than 0 fails the test.
            Assert.Equal(0, TestSupport.ClosingMsgBoxes(action));
        }

        /// <summary>
        /// Checks an ECDSA signature over the SHA-256 of data with the public key in public.pem.
        /// </summary>
        private static bool Verify(byte[] data, byte[] signature)
        {
            ECPublicKeyParameters key;
            using (StreamReader reader = new StreamReader(KeyFile("public.pem")))
            {
                // The PEM must hold an EC public key, or the cast throws.
                key = (ECPublicKeyParameters)new PemReader(reader).ReadObject();
            }
            Sha256Digest digest = new Sha256Digest();
            byte[] hash = new byte[32];
            digest.BlockUpdate(data, 0, data.Length);
            digest.DoFinal(hash, 0);
            ECDsaSigner verifier = new ECDsaSigner();
            // BigInteger(1, bytes) reads an unsigned big-endian magnitude, which is why each
            // 32-byte half is reversed below.
            verifier.Init(false, key);
            // r then s, 32 bytes each, least significant byte first
            return verifier.VerifySignature(hash, new BigInteger(1, signature.Take(32).Reverse().ToArray()),
                new BigInteger(1, signature.Skip(32).Reverse().ToArray()));
        }

        [Fact]
        public void ReadsEachFormatWithItsMetadata()
        {
            // The binary file and its Intel HEX copy must give the same header fields.
            foreach (string name in new[] { "bim.bin", "bim.hex" })
            {
                Image bim = Assert.IsType<Image>(ReadImage(DataFile(name)));
                Assert.Equal(ImageType.BIM, bim.Type);
                Assert.Equal(144u, bim.length);
                Assert.Equal("SAMPLE01", Encoding.ASCII.GetString(bim.imageHdr.imageId));
                Assert.Equal(0xFFFE, bim.imageHdr.wirelessTech);
                Assert.Equal(new byte[] { 1, 2, 3, 4 }, new[] { bim.imageHdr.versionInfo.stackMajor, bim.imageHdr.versionInfo.stackMinor,
                    bim.imageHdr.versionInfo.appMajor, bim.imageHdr.versionInfo.appMinor });
                Assert.Equal(1, bim.imageHdr.imageInfo.imageType);
                // Segment 0 must be the boundary info and segment 1 the contiguous image, whose 64
                // bytes are checked next.
                Assert.Equal(new[] { ImageHdr.SegmentType.BoundaryInfo, ImageHdr.SegmentType.ContiguousImage },
                    bim.imageHdr.segmentsList.Select(s => (ImageHdr.SegmentType)s.segmentInfo.segmentType).ToArray());
                Assert.Equal(64, ((ImageHdr.ContiguousImage)bim.imageHdr.segmentsList[1].segmentData).image.Length);
                Assert.Equal("Success", new OadUtils(null).GetGeneralStatusStr(Convert.ToByte(bim.imageHdr.crc == new OadUtils(null).GetCRC32(bim))));
            }

            // An MCUboot file yields a different IImage type with its own header: version parts 1,
            // 2, 3 and 4, a 32-byte header and a 64-byte image.
            ImageMCUBoot mcuBoot = Assert.IsType<ImageMCUBoot>(ReadImage(DataFile("mcuboot.bin")));
            Assert.Equal(ImageType.MCUBOOT, mcuBoot.Type);
            Assert.Equal(136u, mcuBoot.length);
            Assert.Equal(Tuple.Create((byte)1, (byte)2, (ushort)3, 4u), mcuBoot.imageHdr.Version);
            Assert.Equal(32, mcuBoot.imageHdr.ih_hdr_size);
            Assert.Equal(64u, mcuBoot.imageHdr.ih_img_size);
        }

        [Fact]
        public void WriteReadsBackTheSameBytes()
        {
            // GetTempFileName creates the file, and the finally block deletes it whatever the
            // outcome.
            string path = Path.GetTempFileName();
            try
            {
                foreach (string name in new[] { "bim_secure.bin", "mcuboot.bin" })
                {
                    // over a longer file, which must not leave its tail behind
                    File.WriteAllBytes(path, new byte[1000]);
                    IImage image = ReadImage(DataFile(name));
                    bool written = false;
                    NoMsgBox(() => written = new ImageFile(null).Write(path, image));
                    Assert.True(written);
                    // Equality with the source file shows both that every byte round-trips and
                    // that the file was cut to the new length; leftover zeros from the 1000-byte
                    // fill would make it longer.
                    Assert.Equal(File.ReadAllBytes(DataFile(name)), File.ReadAllBytes(path));
                }
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Crc32CoversTheImageAfterTheCrcField()
        {
            Image image = (Image)ReadImage(DataFile("bim_secure.bin"));
            OadUtils oadUtils = new OadUtils(null);
            // The stored CRC matches the computed one before anything is changed.
            Assert.Equal(image.imageHdr.crc, oadUtils.GetCRC32(image));

            // Flipping a bit of the image ID leaves the CRC unchanged, so the ID is not covered by
            // it.
            image.imageHdr.imageId[0] ^= 1;
            Assert.Equal(image.imageHdr.crc, oadUtils.GetCRC32(image));
            ((ImageHdr.ContiguousImage)image.imageHdr.segmentsList[2].segmentData).image[63] ^= 1;
            // Flipping the last of the 64 image bytes in segment 2 does change the CRC; the ID
            // flip is still in place but, having had no effect, cannot be the cause.
            Assert.NotEqual(image.imageHdr.crc, oadUtils.GetCRC32(image));
        }

        [Fact]
        public void TabShowsTheLastImageAgain()
        {
            // The saved name is set before the form exists, so the tab can pick it up when it is
            // shown.
            Settings["Oad_FileName"] = DataFile("bim.bin");
            Forms.DeviceForm devForm = new Forms.DeviceForm("test", new FakePort());
            try
            {
                devForm.Show();
                ShowOadTab(devForm);
                Assert.Equal(DataFile("bim.bin"), devForm.overTheAirDownloadForm.Controls.Find("tbImageFile", true)[0].Text);
                devForm.Close();

                // a saved file that is gone or not an image leaves no name, and Send off
                foreach (string file in new[] { DataFile("gone.bin"), KeyFile("public.pem") })
                {
                    Settings["Oad_FileName"] = file;
                    devForm = new Forms.DeviceForm("test", new FakePort());
                    devForm.Show();
                    // A message box may appear for a bad file; it is closed and not counted,
                    // because only the tab's state is checked.
                    TestSupport.ClosingMsgBoxes(() => ShowOadTab(devForm));
                    Assert.Equal(string.Empty, devForm.overTheAirDownloadForm.Controls.Find("tbImageFile", true)[0].Text);
                    Assert.False(devForm.overTheAirDownloadForm.Controls.Find("btnSendImage", true)[0].Enabled);
                    devForm.Close();
                }
            }
            finally
            {
                // Closes the current form if an assertion stopped the test early, and clears the
                // saved name so other tests start without one.
                devForm.Close();
                Settings["Oad_FileName"] = string.Empty;
            }
        }

        [Fact]
        public void ClosingTheDeviceKeepsTheExternalFlashChoice()
        {
            try
            {
                // a tab never shown leaves the saved choice alone
                Settings["Oad_UseExternalFlash"] = true;
                Forms.DeviceForm devForm = new Forms.DeviceForm("test", new FakePort());
                devForm.Show();
                devForm.Close();
                Assert.True((bool)Settings["Oad_UseExternalFlash"]);

                devForm = new Forms.DeviceForm("test", new FakePort());
                devForm.Show();
                ShowOadTab(devForm);
                ((CheckBox)devForm.overTheAirDownloadForm.Controls.Find("cbExternalFlash", true)[0]).Checked = false;
                devForm.Close();
                // Unchecking the box on a shown tab is saved when the form closes.
                Assert.False((bool)Settings["Oad_UseExternalFlash"]);
            }
            finally
            {
                // Restores false so that the setting doesn't carry over into other tests.
                Settings["Oad_UseExternalFlash"] = false;
            }
        }

        [Fact]
        public void Hex2BinPadsGapsBetweenRecords()
        {
            // Records: upper address 0x0000, bytes 01 02 at address 0, bytes 03 04 at address 4,
            // then end of file. Addresses 2 and 3 have no data and come out as 0xFF.
            string hex = ":020000040000FA\r\n:020000000102FB\r\n:020004000304F3\r\n:00000001FF\r\n";
            MemoryStream bin = null;
            NoMsgBox(() => bin = Hex2BinStream(hex));
            Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF, 3, 4 }, bin.ToArray());

            // data at an offset from a new upper address, with lone LF line ends too
            hex = HexRecord(0, 4, 0, 0) + HexRecord(0xFFFE, 0, 1, 2) + HexRecord(0, 4, 0, 1) + HexRecord(2, 0, 3, 4) + HexRecord(0, 1);
            // Bytes 1 and 2 land at 0xFFFE-0xFFFF, the upper address 1 moves on to 0x10000, and
            // bytes 3 and 4 land at 0x10002. The output starts at the lowest data address, with
            // 0xFF filling 0x10000-0x10001.
            foreach (string text in new[] { hex, hex.Replace("\r\n", "\n") })
            {
                NoMsgBox(() => bin = Hex2BinStream(text));
                Assert.Equal(new byte[] { 1, 2, 0xFF, 0xFF, 3, 4 }, bin.ToArray());
            }
        }

        [Fact]
        public void Hex2BinKeepsAnImageOver128KiB()
        {
            // 140 KiB is 0x23000 bytes and spans three 64 KiB segments, so the output must run
            // past 128 KiB.
            byte[] image = new byte[140 * 1024];
            new Random(1).NextBytes(image);
            StringBuilder hex = new StringBuilder();
            for (int addr = 0; addr < image.Length; addr += 16)
            {
                // An extended linear address record opens each 64 KiB segment, and (ushort)addr
                // gives the offset within that segment.
                if (addr % 0x10000 == 0)
                {
                    hex.Append(HexRecord(0, 4, (byte)(addr >> 24), (byte)(addr >> 16)));
                }
                // The data records hold 16 bytes each, so there are 143360 / 16 = 8960 of them.
                hex.Append(HexRecord((ushort)addr, 0, new ArraySegment<byte>(image, addr, 16).ToArray()));
            }
            hex.Append(HexRecord(0, 1));
            MemoryStream bin = null;
            NoMsgBox(() => bin = Hex2BinStream(hex.ToString()));
            Assert.Equal(image, bin.ToArray());
        }

        [Fact]
        public void Hex2BinFailsOnABadChecksumOrTheReservedAddress()
        {
            // Checksum FB is right: 02 + 00 + 00 + 00 + 01 + 02 = 5, and the two's complement of 5
            // in a byte is 0xFB.
            NoMsgBox(() => Hex2BinStream(":020000000102FB\r\n:00000001FF\r\n"));
            // The same record with FC must fail the conversion after exactly one message box.
            Assert.Equal(1, TestSupport.ClosingMsgBoxes(() => Hex2BinStream(":020000000102FC\r\n:00000001FF\r\n", false)));
            // Data followed by an extended linear address record with upper address 0x4E02 must
            // fail in the same way.
            Assert.Equal(1, TestSupport.ClosingMsgBoxes(() => Hex2BinStream(HexRecord(0, 0, 1, 2) + HexRecord(0, 4, 0x4E, 0x02) + HexRecord(0, 1), false)));

            // the tab reads no image from a file that fails to convert
            string hex = Path.GetTempFileName() + ".hex";
            string[] lines = File.ReadAllLines(DataFile("bim.hex"));
            // lines.Length - 2 is the line before the last one; its final two hex digits, the
            // checksum, are raised by one modulo 256.
            int last = lines.Length - 2;
            lines[last] = lines[last].Substring(0, lines[last].Length - 2) + ((Convert.ToByte(lines[last].Substring(lines[last].Length - 2), 16) + 1) & 0xFF).ToString("X2");
            File.WriteAllLines(hex, lines);
            // Starting from a non-null image shows that AutoDetect itself returned null.
            IImage image = new Image();
            TestSupport.ClosingMsgBoxes(() => image = new ImageFile(null).AutoDetect(hex));
            Assert.Null(image);
            File.Delete(hex);
        }

        [Fact]
        public void SignatureVerifiesAndFailsForChangedData()
        {
            Image image = (Image)ReadImage(DataFile("bim_secure.bin"));
            // Segment 1 of this image holds its security info, including the stored signature.
            ImageHdr.SecurityInfo securityInfo = (ImageHdr.SecurityInfo)image.imageHdr.segmentsList[1].segmentData;
            byte[] signed = ToBytes(image, true);

            // The signer info stored in the image must equal what SecSigner derives from
            // public.pem.
            Assert.Equal(securityInfo.signature.signatureInfo.signerInfo, SecSigner.GetSignerInfo(KeyFile("public.pem")));
            Assert.True(Verify(signed, securityInfo.signature.signatureInfo.signature));

            // A fresh signature made with private.pem is 64 bytes, r and s, and verifies; flipping
            // one bit of the data makes it fail.
            byte[] signature = SecSigner.GetECDsaSha64Signature(signed, KeyFile("private.pem"));
            Assert.Equal(64, signature.Length);
            Assert.True(Verify(signed, signature));
            signed[signed.Length - 1] ^= 1;
            Assert.False(Verify(signed, signature));

            // A changed header is signed anew, as the header dialog has it done on OK; the key
            // files are read from the current folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Changing the version makes the stored signature fail. The new signature is then
            // checked through the same securityInfo reference, so UpdateSignature must write it
            // into that object.
            image.imageHdr.versionInfo.appMinor++;
            Assert.False(Verify(ToBytes(image, true), securityInfo.signature.signatureInfo.signature));
            Assert.True(new OadDownload(null).UpdateSignature(image, OadAttrInfo.SecurityType.Secure1));
            Assert.True(Verify(ToBytes(image, true), securityInfo.signature.signatureInfo.signature));
        }

        [Fact]
        public void TimeoutTimerCallsBackOnceWhenItRunsOut()
        {
            int calls = 0;
            using (TimeoutTimer timer = new TimeoutTimer())
            {
                timer.Init(50, false);
                // The count is kept with Interlocked and checked only after the timer is disposed.
                timer.TimerTimedOutCallback = () => Interlocked.Increment(ref calls);
                timer.Control(TimeoutTimer.RunCtrl.Start);
                // A 50 ms run-out followed by a 1000 ms sleep would leave room for many calls if
                // the timer repeated; exactly one call is required.
                Thread.Sleep(1000);
            }
            Assert.Equal(1, calls);
        }

        [Fact]
        public void TimeoutTimerDoesNotCallBackAfterStop()
        {
            int calls = 0;
            using (TimeoutTimer timer = new TimeoutTimer())
            {
                timer.Init(300, false);
                timer.TimerTimedOutCallback = () => Interlocked.Increment(ref calls);
                timer.Control(TimeoutTimer.RunCtrl.Start);
                // Stopped 50 ms into a 300 ms run and then left for 600 ms, twice its period,
                // without any call.
                Thread.Sleep(50);
                timer.Control(TimeoutTimer.RunCtrl.Stop);
                Thread.Sleep(600);
            }
            Assert.Equal(0, calls);
        }

        private static FileStream WriteTemp(string text)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            // DeleteOnClose removes the temp file when the stream is disposed, and FileShare.Read
            // lets the file be opened for reading again by name while this stream is open.
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, FileOptions.DeleteOnClose);
        }

        private static string HexRecord(ushort address, byte type, params byte[] data)
        {
            // Builds an Intel HEX line: byte count, address high and low byte, type, data, then a
            // checksum that makes all bytes sum to 0 mod 256. HexRecord(0, 1) gives :00000001FF,
            // because 0x00 + 0x00 + 0x00 + 0x01 = 1 and -1 as a byte is 0xFF.
            byte[] record = new byte[] { (byte)data.Length, (byte)(address >> 8), (byte)address, type }.Concat(data).ToArray();
            return ":" + BitConverter.ToString(record).Replace("-", "") + ((byte)-record.Sum(b => b)).ToString("X2") + "\r\n";
        }

        private static MemoryStream Hex2BinStream(string hex, bool converts = true)
        {
            Stream bin = new MemoryStream();
            using (FileStream fs = WriteTemp(hex))
            {
                // ToStream takes the stream by ref and may hand back a different one, so the
                // returned value is the one that is cast. converts says whether the conversion
                // must succeed or fail.
                Assert.Equal(converts, new Hex2Bin().ToStream(fs.Name, fs, ref bin));
            }
            return (MemoryStream)bin;
        }
    }
}
