using System;
using System.IO;
using System.Windows.Forms;

namespace GaldaRo
{
    public class SharedObjects
    {
        private const string moduleName = "SharedObjects";

        /// <summary>
        /// Owner of the shared message boxes; set by the main window, null until then.
        /// </summary>
        public static Form mainWin = null;

        public static MsgLog log = new MsgLog();

        public bool IsMonoRunning()
        {
            return Type.GetType("Mono.Runtime") != null;
        }
    }

    /// <summary>
    /// The message log file, %LocalAppData%/BTool/BTool_Log.txt. Thread-safe.
    /// </summary>
    public class MsgLog
    {
        private readonly object logLock = new object();

        private readonly string fileName = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BTool", "BTool_Log.txt");

        /// <summary>
        /// Appends msg as one line.
        /// </summary>
        public void Write(string msg)
        {
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.AppendAllText(fileName, msg + Environment.NewLine);
            }
        }

        /// <summary>
        /// Empties the log file.
        /// </summary>
        public void Reopen()
        {
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                File.WriteAllText(fileName, string.Empty);
            }
        }
    }
}
