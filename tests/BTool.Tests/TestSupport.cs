/*
 * FakePort stands in for the port stream a DeviceForm talks through: the test queues byte chunks
 * with Feed for the program to read, and everything the program writes is collected for Written to
 * return. TestSupport helps tests that run on the UI thread. ClosingMsgBoxes keeps dismissing
 * modal dialogs while an action runs and counts them. WaitFor pumps window messages until a
 * condition holds, so work handed to the UI thread can finish while the test waits.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows.Forms;

namespace BTool.Tests
{
    /// <summary>
    /// The device end of a port: what the program writes is kept; Feed hands bytes to its reads.
    /// </summary>
    public class FakePort : Stream
    {
        /// <summary>
        /// Each Feed call queues one chunk, and one Read returns one whole chunk.
        /// </summary>
        private readonly BlockingCollection<byte[]> toProgram = new BlockingCollection<byte[]>();
        private readonly MemoryStream written = new MemoryStream();

        public void Feed(params byte[] bytes) { toProgram.Add(bytes); }

        public byte[] Written()
        {
            lock (written) { return written.ToArray(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            byte[] bytes;
            // An empty queue makes Read throw TimeoutException after 100 ms instead of blocking
            // forever.
            if (!toProgram.TryTake(out bytes, 100))
            {
                throw new TimeoutException();
            }
            // The whole chunk is copied whatever count asks for, so each fed chunk must fit in
            // buffer after offset.
            Array.Copy(bytes, 0, buffer, offset, bytes.Length);
            return bytes.Length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The lock is needed because the program can write from its own thread while the test
            // calls Written.
            lock (written) { written.Write(buffer, offset, count); }
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override long Length => throw new NotSupportedException();
        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
    }

    public static class TestSupport
    {
        /// <summary>
        /// Runs action while a timer closes every message box it opens; returns how many closed.
        /// </summary>
        public static int ClosingMsgBoxes(Action action)
        {
            int closed = 0;
            // A Windows Forms timer ticks through the UI message loop, and a modal message box
            // runs that loop, so ticks still fire while a box blocks action.
            using (Timer timer = new Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms)
                    {
                        // Each tick closes at most one modal form and then returns, so several
                        // boxes take several ticks.
                        if (form.Modal)
                        {
                            form.Close();
                            closed++;
                            return;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return closed;
        }

        /// <summary>
        /// Waits until condition holds, pumping the UI thread's messages; false after the timeout.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs = 3000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                // DoEvents lets queued UI work run between checks, such as invoked callbacks or
                // timer ticks.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }
    }
}
