using System;
using System.Collections.Generic;
using System.Threading;

namespace BTool
{
    /// <summary>
    /// Two-level lookup: UUID string to a VmDict, then match value string to its description data.
    /// </summary>
    public class AttrUuidValMatch
    {
        /// <summary>
        /// This static Mutex allows access to the dictionary. All threads must obtain this mutex before they access the dictionary.
        /// </summary>
        public static Mutex dictAccess = new Mutex();

        /// <summary>
        /// Keys are hex UUID strings with any "0x" removed, as stored by
        /// GattUuidXmlDataReader.ReadValueMatchDataSets.
        /// </summary>
        public static Dictionary<string, VmDict> dict = new Dictionary<string, VmDict>();

        public class Data
        {
            public string uuid = String.Empty;
            public string value = String.Empty;
            public string valueDesc = String.Empty;
            public string vMatchSetName = String.Empty;   // Value Match Set Name
            public string vMatchSetUuid = String.Empty;
        }

        /// <summary>
        /// Per-UUID table of match values, with its own mutex so one UUID's entries can be locked
        /// on their own.
        /// </summary>
        public class VmDict : IDisposable
        {
            /// <summary>
            /// Only the managed mutex is released; there is no finalizer, so the flag just
            /// separates explicit disposal from nothing.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    if (dictAccess != null)
                    {
                        dictAccess.Dispose();
                    }
                }
            }

            public void Dispose()
            {
                this.Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// Objects in this dictionary must obtain the dictAccess mutex BEFORE able to use this dictionary.
            /// </summary>
            public Mutex dictAccess = new Mutex();
            public Dictionary<string, Data> dict = new Dictionary<string, Data>();
        }
    }
}
