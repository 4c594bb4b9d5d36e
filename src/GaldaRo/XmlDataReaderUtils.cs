/*
 * Reads and checks single settings from an XmlDocument that has already been loaded. VerifyVersion
 * compares a version tag, GetInt32 parses and range-checks an integer, and GetByte narrows that
 * integer to a byte. Failures become multi-line messages through InvalidTagValueFound or
 * XmlReadError. Both of these return false, so a reader can return their result directly. The only
 * state is the shared msgBox instance, and each call stands alone.
 */
using System;
using System.Xml;

namespace GaldaRo
{
    /// <summary>
    /// Reads single XML settings. Every failure is shown in an error box over SharedObjects.mainWin
    /// and returns false.
    /// </summary>
    public class XmlDataReaderUtils
    {
        private const string moduleName = "XmlDataReaderUtils";

        private MsgBox msgBox = new MsgBox();

        /// <summary>
        /// True when the first tagName element's text equals version.
        /// </summary>
        public bool VerifyVersion(XmlDocument xmlDoc, string xmlFileName, string tagName, string tagField,
            string version, string callingModuleName)
        {
            // "descendant::" from the document node matches the first element with that name
            // anywhere in document order, at any depth. tagName is pasted into the XPath text, so
            // a name that is not a valid XPath step makes SelectSingleNode throw instead of
            // returning false.
            XmlNode node = xmlDoc.SelectSingleNode("descendant::" + tagName);
            if (node == null)
            {
                return XmlReadError("Missing Version In XML File", "Tag <" + tagName + "> Not Found", null,
                    tagField, xmlFileName, callingModuleName);
            }

            // The comparison is an exact, case-sensitive string match after trimming. For example,
            // " 1.0 " matches "1.0", but "1.00" does not.
            string fileVersion = node.InnerText.Trim();
            if (fileVersion != version)
            {
                // This path builds its own message rather than calling XmlReadError, so it carries
                // no Tag Field line.
                string errMsg = "Wrong XML File Format Version" + Environment.NewLine +
                    "Found = " + fileVersion + Environment.NewLine +
                    "Expected = " + version + Environment.NewLine +
                    "XML Filename = " + xmlFileName + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, callingModuleName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the byte at xPath into value. A missing, non-numeric or out-of-range value is
        /// reported, value becomes defaultValue and the result is false.
        /// </summary>
        public bool GetByte(XmlDocument xmlDoc, string xmlFileName, string xPath, string tagField, ref byte value,
            byte minValue, byte maxValue, byte defaultValue, string callingModuleName)
        {
            // The byte bounds and default widen to int, and GetInt32 overwrites intValue on both
            // of its paths. The stored value is therefore either a number within
            // minValue..maxValue or defaultValue, and the byte cast cannot lose bits. For example,
            // "300" with a range of 0..255 is reported and replaced by the default.
            int intValue = value;
            bool rc = GetInt32(xmlDoc, xmlFileName, xPath, tagField, ref intValue, minValue, maxValue,
                defaultValue, callingModuleName);
            value = (byte)intValue;
            return rc;
        }

        /// <summary>
        /// As GetByte, for an Int32.
        /// </summary>
        public bool GetInt32(XmlDocument xmlDoc, string xmlFileName, string xPath, string tagField, ref int value,
            int minValue, int maxValue, int defaultValue, string callingModuleName)
        {
            XmlNode node = xmlDoc.SelectSingleNode(xPath);
            // A missing node is given a text that cannot parse, so it is reported as "Not A
            // Number" with "Invalid = <missing>".
            string valueStr = (node == null) ? "<missing>" : node.InnerText.Trim();
            int readValue;
            string problem = null;

            // int.TryParse uses the current culture and integer style: a sign and surrounding
            // blanks are accepted, but hex such as "0x10", decimals and an empty element are not.
            if (!int.TryParse(valueStr, out readValue))
            {
                problem = "Not A Number";
            }
            else if ((readValue < minValue) || (readValue > maxValue))
            {
                // Both bounds are inclusive. For example, "12" against 1..10 adds the line "Range
                // = 1 To 10" to the message.
                problem = "Range = " + minValue.ToString() + " To " + maxValue.ToString();
            }

            if (problem != null)
            {
                // The default is stored before the report, so value is set even though the call
                // returns false.
                value = defaultValue;
                return InvalidTagValueFound(tagField, xmlFileName, valueStr, defaultValue.ToString(), problem,
                    callingModuleName);
            }

            value = readValue;
            return true;
        }

        /// <summary>
        /// Reports a value that is replaced by its default; always returns false.
        /// </summary>
        public bool InvalidTagValueFound(string tagField, string xmlFileName, string invalidValue, string defaultValue,
            string reason, string callingModuleName)
        {
            string errMsg = "Invalid " + tagField + " Value In XML File" + Environment.NewLine +
                "Invalid = " + invalidValue + Environment.NewLine;
            // A null reason leaves out that line; GetInt32 always passes one.
            if (reason != null)
            {
                errMsg += reason + Environment.NewLine;
            }
            errMsg += "Default Used = " + defaultValue + Environment.NewLine +
                "XML Filename = " + xmlFileName + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, callingModuleName);
            return false;
        }

        /// <summary>
        /// Reports a read error; detail is added when not null. Always returns false.
        /// </summary>
        public bool XmlReadError(string title, string errorMsg, string detail, string tagField, string xmlFileName,
            string callingModuleName)
        {
            string errMsg = title + Environment.NewLine + errorMsg + Environment.NewLine;
            // Only the missing-version case in VerifyVersion calls this, and it passes null, so no
            // detail line appears there.
            if (detail != null)
            {
                errMsg += detail + Environment.NewLine;
            }
            errMsg += "Tag Field = " + tagField + Environment.NewLine +
                "XML Filename = " + xmlFileName + Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, callingModuleName);
            return false;
        }
    }
}
