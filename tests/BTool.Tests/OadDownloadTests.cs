/*
 * Plays a connected OAD target over a FakePort so that OadDownload runs its whole exchange without
 * a device. Each Run builds a DeviceForm on the port, reads Data/bim.bin, appends its header bytes
 * to the image's oadImage and feeds a link-established event. Start then creates the download and
 * polls Target.Answer, which parses each complete command written so far and feeds back the events
 * for its opcode. Tests steer the exchange only through Target's fields: the first block asked
 * for, the status of the identify notification and the queue of block answers; when that queue is
 * empty, a block goes unanswered. Being in the UI collection, these tests run one at a time with
 * the other tests of that collection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using BTool.Forms;
using Xunit;

namespace BTool.Tests
{
    /// <summary>
    /// The download on one link (external flash) against an OAD target played by the test: it
    /// answers each command the program writes to the FakePort with the device's events.
    /// </summary>
    [Collection("UI")]
    public class OadDownloadTests
    {
        private const byte Conn = 0x01;
        /// <summary>
        /// Each 2902 descriptor sits at the next handle (0x22, 0x24, 0x26), so all six handles lie
        /// inside the 0x20-0x26 range that the service discovery answer gives.
        /// </summary>
        private const ushort Identify = 0x21, Block = 0x23, Control = 0x25;   // value handles; each 2902 follows
        private const byte BlockSize = 24;                                     // as the target reports it: 4-byte number + 20 bytes
        /// <summary>
        /// Image bytes per block: 24 - 4 = 20, which AssertBlock and the tests use to find a
        /// block's slice of the image.
        /// </summary>
        private const int DataSize = BlockSize - 4;

        /// <summary>
        /// Wraps parameters as a vendor-specific HCI event: packet type 0x04, event code 0xFF, a
        /// length that counts the two opcode bytes plus the parameters, then the opcode low byte
        /// first. Vendor(0x0606, four bytes) gives 04 FF 06 06 06 followed by the four bytes.
        /// </summary>
        private static byte[] Vendor(ushort opCode, IEnumerable<byte> parameters)
        {
            byte[] p = parameters.ToArray();
            return new byte[] { 0x04, 0xFF, (byte)(p.Length + 2), (byte)opCode, (byte)(opCode >> 8) }.Concat(p).ToArray();
        }

        // ATT event: status, connHandle, pduLen, pdu
        private static byte[] Att(byte opCode, byte status, params byte[] pdu)
        {
            // The connection handle goes out as Conn then 0x00, and the PDU length is cast to one
            // byte, so a PDU must stay under 256 bytes. Att(0x13, 0x00) becomes opcode 0x0513 with
            // parameters 00 01 00 00.
            return Vendor((ushort)(0x0500 | opCode), new byte[] { status, Conn, 0x00, (byte)pdu.Length }.Concat(pdu));
        }

        /// <summary>
        /// A handle-value notification on Conn: the PDU is the attribute handle, low byte first,
        /// followed by the value.
        /// </summary>
        private static byte[] Notify(ushort handle, params byte[] value)
        {
            return Att(0x1B, 0x00, BitConverter.GetBytes(handle).Concat(value).ToArray());
        }

        /// <summary>
        /// Value the target notifies on the control characteristic after a block: 0x12, a status,
        /// then the block number to send next as four bytes, low byte first.
        /// </summary>
        private static byte[] BlockRsp(byte status, uint blockNum)
        {
            return new byte[] { 0x12, status }.Concat(BitConverter.GetBytes(blockNum)).ToArray();
        }

        // handle, F000xxxx-0451-4000-B000-000000000000 least significant byte first
        private static IEnumerable<byte> Uuid128(ushort handle, byte uuid)
        {
            // Each entry is 18 bytes: the 2-byte handle, then 16 UUID bytes with the
            // per-characteristic byte placed at the low byte of the xxxx part.
            return BitConverter.GetBytes(handle).Concat(new byte[] { 0, 0, 0, 0, 0, 0, 0, 0xB0, 0, 0x40, 0x51, 0x04, uuid, 0xFF, 0x00, 0xF0 });
        }

        /// <summary>
        /// The peripheral's OAD target. StartOad asks for block First; each block write is kept and
        /// answered with the next of BlockAnswers, or not at all when none is left.
        /// </summary>
        private class Target
        {
            /// <summary>
            /// Block number the target asks for in its answer to the start command (0x03); it is 0
            /// unless a test sets it.
            /// </summary>
            public uint First;
            /// <summary>
            /// Status notified on the identify characteristic after the metadata write. The default
            /// of 0 lets the download go on, and a test sets 0x09 to have the image refused.
            /// </summary>
            public byte IdentifyStatus;
            /// <summary>
            /// One entry is used per block write; once the queue is empty, block writes go
            /// unanswered, which the retry test relies on.
            /// </summary>
            public Queue<byte[]> BlockAnswers = new Queue<byte[]>();
            /// <summary>
            /// Every value written to the block handle, in order, each starting with its 4-byte
            /// block number.
            /// </summary>
            public List<byte[]> Blocks = new List<byte[]>();
            /// <summary>
            /// Values written to any handle other than the block handle, in order; the first byte
            /// is the command that the tests check.
            /// </summary>
            public List<byte[]> ControlCmds = new List<byte[]>();
            private readonly FakePort port;
            /// <summary>
            /// Offset into port.Written() up to which commands have been answered, so each command
            /// is answered once however often Answer is polled.
            /// </summary>
            private int read;

            public Target(FakePort port) { this.port = port; }

            public void Answer()
            {
                byte[] w = port.Written();
                // Walks the written bytes as command packets: bytes 1-2 hold the opcode, low byte
                // first, and byte 3 holds the parameter length. The loop stops at a packet not yet
                // fully written and leaves read at its start for the next call. A packet with a
                // length byte of 6 takes 4 + 6 = 10 bytes, so read moves on by 10.
                for (; read + 4 <= w.Length && read + 4 + w[read + 3] <= w.Length; read += 4 + w[read + 3])
                {
                    byte[] p = w.Skip(read + 4).Take(w[read + 3]).ToArray();
                    // The attribute handle comes from parameter bytes 2-3 and the value from byte
                    // 4 on; only the write cases use them.
                    foreach (byte[] ev in Events((ushort)(w[read + 1] | w[read + 2] << 8), (ushort)(p[2] | p[3] << 8), p.Skip(4).ToArray()))
                    {
                        port.Feed(ev);
                    }
                }
            }

            /// <summary>
            /// Opcodes not listed yield no event, so those commands get no reply.
            /// </summary>
            private IEnumerable<byte[]> Events(ushort opCode, ushort handle, byte[] value)
            {
                switch (opCode)
                {
                    case 0xFD86:    // GATT_DiscPrimaryServiceByUUID
                        // The found range 0x0020-0x0026 holds the three characteristics and their
                        // descriptors; the second event carries status 0x1A and no PDU, as the
                        // last event of the discovery.
                        yield return Att(0x07, 0x00, 0x20, 0x00, 0x26, 0x00);
                        yield return Att(0x07, 0x1A);
                        break;
                    case 0xFD84:    // GATT_DiscAllCharDescs
                        // Format 0x02 lists 128-bit UUIDs, one 18-byte entry per characteristic.
                        // Format 0x01 in the next event lists 16-bit ones: the three 2902
                        // descriptors at 0x22, 0x24 and 0x26.
                        yield return Att(0x05, 0x00, new byte[] { 0x02 }.Concat(Uuid128(Identify, 0xC1)).Concat(Uuid128(Block, 0xC2)).Concat(Uuid128(Control, 0xC5)).ToArray());
                        yield return Att(0x05, 0x00, 0x01, 0x22, 0x00, 0x02, 0x29, 0x24, 0x00, 0x02, 0x29, 0x26, 0x00, 0x02, 0x29);
                        yield return Att(0x05, 0x1A);
                        break;
                    case 0xFD92:    // GATT_WriteCharValue to a 2902
                        yield return Att(0x13, 0x00);
                        break;
                    case 0xFD02:    // ATT_ExchangeMTUReq
                        // The MTU exchange is answered with 0x00F7, that is 247.
                        yield return Att(0x03, 0x00, 0xF7, 0x00);
                        break;
                    case 0xFD96:    // GATT_WriteLongCharValue of the metadata: written, accepted
                        yield return Att(0x19, 0x1A);
                        // The identify notification follows the write at once and carries
                        // IdentifyStatus.
                        yield return Notify(Identify, IdentifyStatus);
                        break;
                    case 0xFDB6:    // GATT_WriteNoRsp
                        // Block writes are told apart from control writes by handle alone; any
                        // other handle counts as control.
                        if (handle == Block)
                        {
                            Blocks.Add(value);
                            if (BlockAnswers.Count > 0)
                            {
                                // The answer to a block goes out on the control handle, not the
                                // block handle.
                                yield return Notify(Control, BlockAnswers.Dequeue());
                            }
                        }
                        else
                        {
                            ControlCmds.Add(value);
                            // Command 0x01 gets BlockSize as two bytes (24, 0), and 0x03 gets
                            // First as four bytes, low byte first. Any command other than 0x01,
                            // 0x03 and 0x05 is echoed with status 0; for example, 0x04 gives 04
                            // 00.
                            byte[] answer = value[0] == 0x01 ? new byte[] { 0x01, BlockSize, 0x00 }                   // block size
                                : value[0] == 0x03 ? new byte[] { 0x03 }.Concat(BitConverter.GetBytes(First)).ToArray()   // start: first block
                                : value[0] == 0x05 ? null                                                               // cancel
                                : new byte[] { value[0], 0x00 };                                                         // image count, enable
                            if (answer != null)
                            {
                                yield return Notify(Control, answer);
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Owns one test's objects: the form on its FakePort, the target, the loaded image and what
        /// the download reports. Completed stays null until the completion callback sets it, and
        /// Status collects each message from the status callback.
        /// </summary>
        private class Run : IDisposable
        {
            public FakePort Port = new FakePort();
            public DeviceForm DevForm;
            public OadDownload Download;
            public Target Target;
            public IImage Image;
            public byte[] ImageBytes;
            public bool? Completed;
            public ConcurrentQueue<string> Status = new ConcurrentQueue<string>();

            public Run()
            {
                DevForm = new DeviceForm("test", Port);
                Target = new Target(Port);
                // The image comes from the output folder's Data directory; ImageBytes keeps the
                // raw file to compare with what the target receives.
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "bim.bin");
                ImageBytes = File.ReadAllBytes(path);
                ImageFile imageFile = new ImageFile(DevForm);
                Image = imageFile.AutoDetect(path);
                // AutoDetect picks the image type and Read fills it in; both must succeed before
                // the header is written.
                Assert.True(imageFile.Read(path, ref Image));
                // the tab sends the image as its header writes it
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    Assert.True(new ImageHdrUtils(DevForm).Write(bw, (Image)Image, null, false));
                    Image.oadImage.AddRange(ms.ToArray());
                }
                // GAP_EstablishLink: status, addrType, address B0:B1:13:2D:A1:01, connHandle, role, interval, latency, timeout, clock accuracy
                Port.Feed(Vendor(0x0605, new byte[] { 0x00, 0x00, 0x01, 0xA1, 0x2D, 0x13, 0xB1, 0xB0, Conn, 0x00, 0x08, 0x50, 0x00, 0x00, 0x00, 0xD0, 0x07, 0x00 }));
                // Interval bytes 0x50 0x00 give 80 and timeout bytes 0xD0 0x07 give 2000, the same
                // values Start passes. The wait ends once the form has recorded exactly one link,
                // which Start then takes with Single().
                Assert.True(TestSupport.WaitFor(() => DevForm.connectInfoList.Count == 1));
            }

            /// <summary>
            /// Starts as the tab does, then lets the target answer until until() holds.
            /// </summary>
            public void Start(Func<bool> until)
            {
                // A fresh OadDownload is made for each Start and registered on the OAD form; its
                // callbacks fill Status and Completed.
                Download = new OadDownload(DevForm);
                Download.OadDownloadStatusCallback = (msgType, msg, log) => Status.Enqueue(msg);
                Download.OadDownloadCompleteCallback = success => Completed = success;
                DevForm.overTheAirDownloadForm.oadDownload = Download;
                OadUtils.ConnectParameters connectParameters = new OadUtils.ConnectParameters { minConnInt = 80, maxConnInt = 80, peripheralLatency = 0, supervisionTimeout = 2000 };
                // Start must return true; after that the exchange goes only as far as Answer
                // drives the target.
                Assert.True(Download.Start(Conn, Image, DevForm.connectInfoList.Single(), connectParameters, true, false));
                Answer(until);
            }

            public void Answer(Func<bool> until)
            {
                // Each poll first answers any new commands, then checks until; the assertion fails
                // the test if until doesn't hold within the 5000 passed to WaitFor.
                Assert.True(TestSupport.WaitFor(() => { Target.Answer(); return until(); }, 5000));
            }

            public void Dispose()
            {
                // Download is null when Start was never called.
                Download?.Dispose();
                DevForm.Close();
            }
        }

        /// <summary>
        /// Checks one written block against the image: its first four bytes must be the block
        /// number, and the rest must be DataSize image bytes starting at blockNum × 20. Block 2
        /// must hold image bytes 40-59; Take stops at the end of the image, so the last block may
        /// be shorter.
        /// </summary>
        private static void AssertBlock(byte[] image, uint blockNum, byte[] written)
        {
            Assert.Equal(blockNum, BitConverter.ToUInt32(written, 0));
            Assert.Equal(image.Skip((int)blockNum * DataSize).Take(DataSize), written.Skip(4));
        }

        [Fact]
        public void DownloadOnOneLinkRunsToTheCompletionCallback()
        {
            using (Run run = new Run())
            {
                // Block count, rounded up: a 144-byte image gives (144 + 19) / 20 = 8 blocks,
                // numbered 0 to 7.
                uint total = (uint)(run.ImageBytes.Length + DataSize - 1) / DataSize;
                // After block next - 1, the target asks for block next. The answer after the last
                // block, where next equals total, carries status 0x0E instead.
                for (uint next = 1; next <= total; next++)
                {
                    run.Target.BlockAnswers.Enqueue(BlockRsp(next < total ? (byte)0x00 : (byte)0x0E, next));   // 0x0E: download complete
                }

                // The download posts this status once the image is enabled, and it then waits for
                // the link to drop.
                run.Start(() => run.Status.Contains("OAD Waiting For Supervision Timeout"));
                Assert.Null(run.Completed);                 // image enabled; the target drops the link next
                // Link-terminated event for Conn; only after it does the completion callback
                // report success.
                run.Port.Feed(Vendor(0x0606, new byte[] { 0x00, Conn, 0x00, 0x13 }));
                Assert.True(TestSupport.WaitFor(() => run.Completed != null));

                Assert.True(run.Completed);
                // The control commands ran in order from 0x01 to 0x04, and no cancel was sent.
                Assert.Equal(new byte[] { 0x01, 0x02, 0x03, 0x04 }, run.Target.ControlCmds.Select(c => c[0]));
                // The blocks' data, joined end to end without their block numbers, must equal the
                // file exactly, so the last block carries no padding and no block was sent twice.
                Assert.Equal(run.ImageBytes, run.Target.Blocks.SelectMany(b => b.Skip(4)));
            }
        }

        [Fact]
        public void EachBlockIsTheRequestedOneAndARepeatedRequestGetsItAgain()
        {
            using (Run run = new Run())
            {
                // Number of the last block: for 144 bytes, (144 - 1) / 20 = 7.
                uint last = (uint)(run.ImageBytes.Length - 1) / DataSize;
                // Starting at the last block, then asking twice for block 2 and then for block 0,
                // checks that the download follows each request rather than counting up.
                run.Target.First = last;
                run.Target.BlockAnswers.Enqueue(BlockRsp(0x00, 2));
                run.Target.BlockAnswers.Enqueue(BlockRsp(0x00, 2));
                run.Target.BlockAnswers.Enqueue(BlockRsp(0x00, 0));

                // The fourth write, block 0, finds the queue empty and goes unanswered, so the
                // download waits there.
                run.Start(() => run.Target.Blocks.Count == 4);

                Assert.Equal(new uint[] { last, 2, 2, 0 }, run.Target.Blocks.Select(b => BitConverter.ToUInt32(b, 0)));
                // This holds for an image whose length is not a multiple of 20: 144 % 20 = 4, so
                // block 7 is 8 bytes long.
                Assert.Equal(4 + run.ImageBytes.Length % DataSize, run.Target.Blocks[0].Length);   // the last block is shorter
                foreach (byte[] written in run.Target.Blocks)
                {
                    AssertBlock(run.ImageBytes, BitConverter.ToUInt32(written, 0), written);
                }

                // Stop has set Completed to false by the time it returns, and the target must then
                // receive the cancel command 0x05.
                run.Download.Stop(true);
                Assert.False(run.Completed);
                run.Answer(() => run.Target.ControlCmds.Last()[0] == 0x05);     // cancel sent to the target
            }
        }

        [Fact]
        public void RejectedImageFailsWithTheReasonAndSendsNoBlock()
        {
            using (Run run = new Run())
            {
                // The identify notification reports 0x09, so the image is refused before any block
                // is sent.
                run.Target.IdentifyStatus = 0x09;
                run.Start(() => run.Completed != null);

                Assert.False(run.Completed);
                // The download's extendedErrorMessage is the text that OadAttrInfoUtils gives for
                // that same status.
                Assert.Equal(new OadAttrInfoUtils().GetImageControlStatusStr(0x09), run.Download.extendedErrorMessage);
                Assert.Empty(run.Target.Blocks);
            }
        }

        [Fact]
        public void BlockWithNoAnswerIsResentUpToTheRetryLimitThenTheDownloadFails()
        {
            // The download's timer runs 40 s a step; here each run-out is brought forward to 50 ms.
            using (Run run = new Run())
            {
                // Block 0 is written and, with no answers queued, is never answered.
                run.Start(() => run.Target.Blocks.Count == 1);
                // The private timer is reached by reflection so that its run-out can be brought
                // forward.
                TimeoutTimer timer = (TimeoutTimer)typeof(OadDownload).GetField("timeoutTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.Download);
                // Asserts that the inner timer exists, which shows the download has armed it, then
                // restarts it with 50 so that it runs out almost at once.
                Action runOut = () =>
                {
                    Assert.NotNull(typeof(TimeoutTimer).GetField("timer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer));  // armed by the download
                    timer.Init(50, false);
                    timer.Control(TimeoutTimer.RunCtrl.Start);
                };

                // Each of the first two run-outs resends block 0, and the download goes on.
                for (int retry = 1; retry <= 2; retry++)
                {
                    runOut();
                    run.Answer(() => run.Target.Blocks.Count == 1 + retry);
                    Assert.Null(run.Completed);
                }
                // The third run-out ends the download as failed, so there are three writes in all,
                // each of them block 0.
                runOut();
                run.Answer(() => run.Completed != null);

                Assert.False(run.Completed);
                Assert.Equal(3, run.Target.Blocks.Count);
                Assert.All(run.Target.Blocks, b => AssertBlock(run.ImageBytes, 0, b));
            }
        }
    }
}
