/*
 * Static display defaults shared by all attribute views: column widths, write limits, colours and
 * an indent level, plus enums for how a value is shown and whether it may be edited.
 */
using System.Drawing;

namespace BTool
{
    /// <summary>
    /// Display settings read from the data file; the attribute table is added separately.
    /// </summary>
    public partial class AttrData
    {
        public enum ValueDisplay { Hex, Dec, Ascii, Auto }

        public enum ValueEdit { Editable, ReadOnly }

        public class Columns
        {
            public int keyWidth = 70;
            public int connHandleWidth = 55;
            public int handleWidth = 55;
            public int uuidWidth = 55;
            public int uuidDescWidth = 240;
            public int valueWidth = 162;
            public int valueDescWidth = 175;
            public int propertiesWidth = 145;
        }

        public class WriteLimits
        {
            public int maxPacketSize = 127;
            public int maxNumPreparedWrites = 5;
        }

        /// <summary>
        /// These fields are static and can be changed, so a change made here reaches every AttrData
        /// at once. Until something replaces them, they hold the initial values above.
        /// </summary>
        public static Columns columns = new Columns();
        public static WriteLimits writeLimits = new WriteLimits();
        public static Color defaultForeground = Color.Black;
        public static Color defaultBackground = Color.White;
        public static byte unknownIndentLevel = 4;
    }
}
