/*
 * Runs one device connection on a shared stream with a transmit side and a receive side, each on
 * background threads started by Start and ended by Stop. The transmit thread takes queued
 * commands, writes and flushes their bytes, logs a hex dump and reports success or failure through
 * each command's callback. The receive thread reads chunks, joins them into HCI event packets in
 * Frame, decodes each one, passes it to ProcessLinkEvent at once and queues it for a second
 * thread. That second thread logs the packet and runs the form's reply handlers, so slow handlers
 * do not stall reading. Stop sets a flag that every loop checks and waits up to a second for each
 * thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GaldaRo;

namespace BTool
{
    /// <summary>
    /// Runs the transmit and receive threads of one device window on the device's byte stream.
    /// </summary>
    public class ThreadMgr
    {
        private const string moduleName = "ThreadMgr";

        public TxDataOutThread txDataOut;
        public RxDataInThread rxDataIn;
        public RspDataIn rspDataIn = new RspDataIn();

        public ThreadMgr(Forms.DeviceForm deviceForm, Stream port)
        {
            txDataOut = new TxDataOutThread(deviceForm, port);
            rxDataIn = new RxDataInThread(deviceForm, port);
        }

        public void Start()
        {
            txDataOut.Start();
            rxDataIn.Start();
        }

        public void Stop()
        {
            txDataOut.Stop();
            rxDataIn.Stop();
        }

        public static string DumpBytes(byte[] data)
        {
            // Writes each byte as two upper-case hex digits joined by spaces, so { 0x04, 0x0E,
            // 0x00 } becomes "04 0E 00"; an empty array gives an empty string.
            return string.Join(" ", data.Select(b => b.ToString("X2")));
        }
    }

    /// <summary>
    /// Takes each command from dataQ, writes its bytes to the port and logs it.
    /// </summary>
    public class TxDataOutThread
    {
        public DataQueue<TxDataOut> dataQ = new DataQueue<TxDataOut>();

        private Forms.DeviceForm devForm;
        private Stream port;
        private Thread thread;
        /// <summary>
        /// Volatile so the worker loop sees the flag set by Stop on another thread without locking.
        /// </summary>
        private volatile bool stop;

        public TxDataOutThread(Forms.DeviceForm deviceForm, Stream stream)
        {
            devForm = deviceForm;
            port = stream;
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "TxDataOut" };
            thread.Start();
        }

        public void Stop()
        {
            stop = true;
            // Waits at most 1000 ms; the thread is a background thread, so one still busy after
            // the wait does not keep the process alive.
            thread?.Join(1000);
        }

        private void Run()
        {
            TxDataOut txDataOut = null;
            while (!stop)
            {
                // When no command is taken the loop goes round again, which is what lets it see
                // the stop flag while the queue is empty.
                if (!dataQ.RemoveQHead(ref txDataOut, 100))
                {
                    continue;
                }
                // Stays true only if the write, the flush and the log line all finish; an
                // exception from any of them marks the command as not sent.
                bool sent = true;
                try
                {
                    port.Write(txDataOut.data, 0, txDataOut.data.Length);
                    port.Flush();
                    devForm.DisplayMsg(SharedAppObjs.MsgType.TxDump, "<Tx> " + txDataOut.cmdName +
                        " (0x" + txDataOut.cmdOpCode.ToString("X4") + ")" + Environment.NewLine +
                        " Dump(Tx): " + ThreadMgr.DumpBytes(txDataOut.data));
                }
                catch (Exception ex)
                {
                    sent = false;
                    devForm.DisplayMsg(SharedAppObjs.MsgType.Error, "Transmit Failed: " + txDataOut.cmdName +
                        Environment.NewLine + ex.Message);
                }
                // Runs on this thread on both paths, after logging, so the sender learns the
                // outcome of every command it queued; a command without a callback is skipped.
                txDataOut.callback?.Invoke(sent, txDataOut.cmdName);
            }
        }
    }

    /// <summary>
    /// Reads the port in its own thread (Mono never raises DataReceived), splits the bytes into
    /// HCI event packets and hands each one to a second thread that logs it and runs the
    /// handlers, so a handler that waits does not hold up reading.
    /// </summary>
    public class RxDataInThread
    {
        public const byte EventPacket = 0x04;
        public const byte VendorEvent = 0xFF;

        private Forms.DeviceForm devForm;
        private Stream port;
        private Thread thread;
        private Thread rspThread;
        private volatile bool stop;
        /// <summary>
        /// Holds bytes carried over between reads until they form a whole packet; only Frame
        /// touches it.
        /// </summary>
        private List<byte> rxBuffer = new List<byte>();
        /// <summary>
        /// Passes decoded packets from the reading thread to the reply thread in arrival order.
        /// </summary>
        private DataQueue<HCIReplies> repliesQ = new DataQueue<HCIReplies>();

        public RxDataInThread(Forms.DeviceForm deviceForm, Stream stream)
        {
            devForm = deviceForm;
            port = stream;
        }

        public void Start()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "RxDataIn" };
            thread.Start();
            rspThread = new Thread(RunReplies) { IsBackground = true, Name = "RspDataIn" };
            rspThread.Start();
        }

        public void Stop()
        {
            stop = true;
            thread?.Join(1000);
            // The two waits run one after the other, so Stop can take up to about two seconds.
            rspThread?.Join(1000);
        }

        private void RunReplies()
        {
            HCIReplies hciReplies = null;
            while (!stop)
            {
                if (repliesQ.RemoveQHead(ref hciReplies, 100))
                {
                    ProcessHciReplies(hciReplies);
                }
            }
        }

        private void Run()
        {
            // One read may return part of a packet or several packets; Frame deals with both.
            byte[] buffer = new byte[1024];
            while (!stop)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    // A read timeout is not an error; the loop retries so the stop flag is checked
                    // again.
                    continue;
                }
                catch (Exception ex)
                {
                    // An error that happens after stop is set is not reported.
                    if (!stop)
                    {
                        devForm.DisplayMsg(SharedAppObjs.MsgType.Error, "Receive Failed" + Environment.NewLine + ex.Message);
                    }
                    break;
                }
                if (count <= 0)
                {
                    // A zero count means the stream has ended; reading stops, while the reply
                    // thread keeps draining the queue until Stop.
                    break;
                }
                foreach (RxDataIn rxDataIn in Frame(buffer, count))
                {
                    HCIReplies hciReplies = HCIReplies.Decode(rxDataIn);
                    // Runs on the reading thread before the packet is queued, so link events are
                    // seen in order and ahead of the reply handlers.
                    devForm.ProcessLinkEvent(hciReplies);
                    repliesQ.AddQTail(hciReplies);
                }
            }
        }

        /// <summary>
        /// Adds the bytes to what is left from before and returns every whole event packet. A
        /// byte that cannot start an event packet is dropped, so the stream finds the next one.
        /// </summary>
        public List<RxDataIn> Frame(byte[] bytes, int count)
        {
            List<RxDataIn> packets = new List<RxDataIn>();
            // Only the first count bytes are new; the rest of the buffer is stale.
            rxBuffer.AddRange(bytes.Take(count));
            while (rxBuffer.Count > 0)
            {
                if (rxBuffer[0] != EventPacket)
                {
                    rxBuffer.RemoveAt(0);
                    continue;
                }
                // An event packet is a 3-byte header of type, event code and parameter length,
                // then that many bytes. With 04 0E 04 01 03 0C 00 the length is 4, so 7 bytes are
                // needed; with fewer it waits for the next read.
                if (rxBuffer.Count < 3 || rxBuffer.Count < 3 + rxBuffer[2])
                {
                    break;
                }
                // For that example data is 01 03 0C 00 and all 7 bytes are removed, leaving any
                // following packet at the front.
                byte[] data = rxBuffer.Skip(3).Take(rxBuffer[2]).ToArray();
                packets.Add(NewRxDataIn(rxBuffer[1], data));
                rxBuffer.RemoveRange(0, 3 + data.Length);
            }
            return packets;
        }

        /// <summary>
        /// eventOpCode is the event code, or for a vendor event the 16-bit event opcode that
        /// begins its parameters; cmdOpCode is the command that a command event answers.
        /// </summary>
        private RxDataIn NewRxDataIn(byte eventCode, byte[] data)
        {
            RxDataIn rxDataIn = new RxDataIn
            {
                packetType = EventPacket,
                eventOpCode = eventCode,
                length = (ushort)data.Length,
                data = data,
                time = DateTime.Now.ToString("HH:mm:ss.fff"),
            };
            if (eventCode == VendorEvent && data.Length >= 2)
            {
                // Little-endian: parameters starting 7F 06 give event opcode 0x067F, which
                // replaces the 0xFF code.
                rxDataIn.eventOpCode = (ushort)(data[0] | (data[1] << 8));
                if (rxDataIn.eventOpCode == 0x067F && data.Length >= 5)
                {
                    rxDataIn.cmdOpCode = (ushort)(data[3] | (data[4] << 8));
                }
            }
            else if (eventCode == 0x0E && data.Length >= 3)
            {
                // A Command Complete event (0x0E) has a packet count byte, then the opcode; data
                // 01 03 0C 00 gives cmdOpCode 0x0C03.
                rxDataIn.cmdOpCode = (ushort)(data[1] | (data[2] << 8));
            }
            else if (eventCode == 0x0F && data.Length >= 4)
            {
                // A Command Status event (0x0F) has a status byte and a packet count byte before
                // the opcode.
                rxDataIn.cmdOpCode = (ushort)(data[2] | (data[3] << 8));
            }
            return rxDataIn;
        }

        /// <summary>
        /// Handles one packet at once, as the two receive threads do together.
        /// </summary>
        public void ProcessRxDataIn(RxDataIn rxDataIn)
        {
            // Decodes, handles link events and runs the handlers all on the caller's thread,
            // without the queue.
            HCIReplies hciReplies = HCIReplies.Decode(rxDataIn);
            devForm.ProcessLinkEvent(hciReplies);
            ProcessHciReplies(hciReplies);
        }

        private void ProcessHciReplies(HCIReplies hciReplies)
        {
            RxDataIn rxDataIn = hciReplies.rxDataIn;
            // Rebuilds the received header for the dump: an event opcode above 0xFF came from a
            // vendor event, so 0xFF is shown as the code.
            byte eventCode = rxDataIn.eventOpCode > 0xFF ? VendorEvent : (byte)rxDataIn.eventOpCode;
            byte[] packet = new byte[] { rxDataIn.packetType, eventCode, (byte)rxDataIn.length }.Concat(rxDataIn.data).ToArray();
            devForm.DisplayMsg(SharedAppObjs.MsgType.RxDump, "<Rx> " + hciReplies +
                Environment.NewLine + " Dump(Rx): " + ThreadMgr.DumpBytes(packet));
            // Handler errors are caught and logged so one bad packet does not end the reply
            // thread.
            try
            {
                devForm.ProcessHciReplies(hciReplies);
            }
            catch (Exception ex)
            {
                devForm.DisplayMsg(SharedAppObjs.MsgType.Error, "Receive Processing Failed For Event 0x" + rxDataIn.eventOpCode.ToString("X4") +
                    Environment.NewLine + ex.Message);
            }
        }
    }
}
