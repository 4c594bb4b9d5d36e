/*
 * Builds shared display text for decoded replies: a line-break spacer, labels for unknown enum
 * values and a note for bit masks that are not set.
 */
using System;
using System.Text;

namespace BTool
{
    public class DisplayCmn
    {
        private const string moduleName = "DisplayCmn";

        private DisplayCmdUtils dspCmdUtils = new DisplayCmdUtils();

        public string newLineSpacer = String.Empty;

        public DisplayCmn()
        {
            // Computed once per instance as a line break followed by the text AddName returns for
            // BlankNameStr.
            this.newLineSpacer = Environment.NewLine + this.dspCmdUtils.AddName(DisplayCmdUtils.BlankNameStr);
        }

        public string GetUnknownResultStr(Type typeEnum)
        {
            return GetUnknownResultStr(typeEnum, null);
        }

        /// <summary>
        /// For a type named Foo and enumValStr "3" this yields "Unknown Foo #3"; a null or empty
        /// enumValStr leaves just "Unknown Foo".
        /// </summary>
        public string GetUnknownResultStr(Type typeEnum, string enumValStr)
        {
            string str = "Unknown " + typeEnum.Name;
            if (!String.IsNullOrEmpty(enumValStr))
            {
                str += " #" + enumValStr;
            }
            return str;
        }

        public string GetBitMaskNotSetStr(Type typeEnum)
        {
            return newLineSpacer + typeEnum.Name + " Bit Mask Is Not Set";
        }

        public void AddMaskSpacer(
            ref bool firstLineSpacer,
            ref StringBuilder sbStr
            )
        {
            // This is to add a \r\n on the first item in the list of string(s)
            if (firstLineSpacer == false)
            {
                // The first call always prepends the spacer, even to an empty builder, and flips
                // the flag; later calls append only when the builder already holds text.
                firstLineSpacer = true;
                sbStr.Insert(0, this.newLineSpacer);
            }
            else if (sbStr.Length > 0)
            {
                sbStr.Append(this.newLineSpacer);
            }
        }
    }
}
