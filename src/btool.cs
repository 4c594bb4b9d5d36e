using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace BTool
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws otherwise.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Arguments are set before FormMain is constructed so the form sees them.
            cmdLineArgs.Set(args);

            Application.Run(new Forms.FormMain(cmdLineArgs));
        }

        static CmdLineArgs cmdLineArgs = new CmdLineArgs();
    }

    public class AttrUuid
    {
        public const ushort InvalidConnHandle = 0xFFFF;
        public const ushort InvalidHandle = 0x0000;

        /// <summary>
        /// Dictionary is not thread-safe, so hold this mutex around every access to dict; a Mutex
        /// must be released by the same thread that took it.
        /// </summary>
        static public Mutex dictAccess = new Mutex();
        static public Dictionary<string /* uuid=service/attr+handle or readKey */, AttrUuid.Data > dict =
                new Dictionary<string, AttrUuid.Data>();

        public class Data
        {
            public string uuid = String.Empty; 
            public string uuidDesc = String.Empty; 
            public string valueDesc = String.Empty;
            public byte indentLevel = 0;
            public string dataSetName = String.Empty;   // Data Set may (optionally) include more than one Characteristic for single Readable/Writable source
            public Color foreColor = Color.Black;
            public Color backColor = Color.White;
            public AttrData.ValueDisplay valueDsp = AttrData.ValueDisplay.Auto;  // how should Service/Attr value be displayed
            public AttrData.ValueEdit valueEdit = AttrData.ValueEdit.ReadOnly;   // defines access rights to value string
        }
    }

}
