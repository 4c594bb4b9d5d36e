/*
 * Loads a versioned XML file into shared static tables. The layout settings (an indent level,
 * column widths and write limits) go into AttrData, the per-UUID display records go into
 * AttrUuid.dict, and the per-UUID value descriptions go into AttrUuidValMatch.dict. Read runs the
 * steps in a fixed order, and each step runs only when every earlier one returned true; the last
 * two are ReadDataSets and then ReadValueMatchDataSets. Each dictionary insert is made while
 * holding that dictionary's static mutex, the same one AttrUuidValMatchUtils takes when it reads
 * descriptions. Fatal errors are shown through MsgBox and make the result false.
 */
using System;
using System.Xml;
using System.Drawing;

using GaldaRo;


namespace BTool
{
    public class GattUuidXmlDataReader
    {
        public const string moduleName = "GattUuidXmlDataReader";

        /// <summary>
        /// VerifyVersion compares the file's version element against this value, and Read stops
        /// before any setting is touched if the check returns false.
        /// </summary>
        private const string xmlFormatVersion = "1.00.01";

        private MsgBox msgBox = new MsgBox();

        private XmlDataReaderUtils xmlDataReaderUtils = new XmlDataReaderUtils();

        private DataUtils dataUtils = new DataUtils();

        public bool Read(string xmlFileName)
        {
            bool rc = true;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs or entities that the file names are not fetched
                // during Load.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(xmlFileName);

                // Both data-set readers search with a descendant axis from this root, so their
                // elements are found at any depth below it.
                XmlNode root = xmlDoc.DocumentElement;

                rc = xmlDataReaderUtils.VerifyVersion(xmlDoc, xmlFileName, "version", "Version Numbers", xmlFormatVersion, moduleName);

                if (rc == true)
                {
                    string intro = "descendant::cfg_data/indents/";
                    string tagName = "unknown_indl";

                    // The XPath is built as "descendant::cfg_data/indents/unknown_indl". The three
                    // numbers after the ref field sit in the positions that ConfigXmlDataReader
                    // fills with its Min, Max and Default constants, here 0, 255 and 4.
                    rc = xmlDataReaderUtils.GetByte(
                        xmlDoc, xmlFileName, intro + tagName,
                        "Unknown Indent Level", ref AttrData.unknownIndentLevel, 0, 255, 4, moduleName);

                    if (rc == true)
                    {
                        intro = "descendant::cfg_data/column_widths/";
                        tagName = "key_width";

                        // Each column width is written by ref into AttrData.columns, with 0 and
                        // 255 in the min and max positions and a per-column default, 70 for the
                        // key column.
                        rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Key Width",
                            ref AttrData.columns.keyWidth, 0, 255, 70, moduleName);

                        if (rc == true)
                        {
                            tagName = "con_hnd_width";

                            rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Connection Handle Width",
                                ref AttrData.columns.connHandleWidth, 0, 255, 55, moduleName);

                            if (rc == true)
                            {
                                tagName = "handle_width";

                                rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Handle Width",
                                    ref AttrData.columns.handleWidth, 0, 255, 55, moduleName);

                                if (rc == true)
                                {
                                    tagName = "uuid_width";

                                    rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "UUID Width",
                                        ref AttrData.columns.uuidWidth, 0, 255, 55, moduleName);

                                    if (rc == true)
                                    {
                                        tagName = "uuid_desc_width";

                                        rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "UUID Desc Width",
                                            ref AttrData.columns.uuidDescWidth, 0, 255, 240, moduleName);

                                        if (rc == true)
                                        {
                                            tagName = "value_width";

                                            rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Value Width",
                                                ref AttrData.columns.valueWidth, 0, 255, 162, moduleName);

                                            if (rc == true)
                                            {
                                                tagName = "value_desc_width";

                                                rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Value Desc Width",
                                                    ref AttrData.columns.valueDescWidth, 0, 255, 175, moduleName);

                                                if (rc == true)
                                                {
                                                    tagName = "properties_width";

                                                    rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Properties Width",
                                                        ref AttrData.columns.propertiesWidth, 0, 255, 145, moduleName);

                                                    if (rc == true)
                                                    {
                                                        intro = "descendant::cfg_data/attr_write_limits/";
                                                        tagName = "max_packet_size";

                                                        // The write limits use their own XPath prefix. The
                                                        // packet size gets 16 and 512 as bounds and 127 as
                                                        // the default, so unlike the column widths it can go
                                                        // above 255.
                                                        rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Max Packet Size",
                                                            ref AttrData.writeLimits.maxPacketSize, 16, 512, 127, moduleName);

                                                        if (rc == true)
                                                        {
                                                            tagName = "max_num_prepare_writes";

                                                            // The prepared-write count gets 1 and 28 as bounds
                                                            // and 5 as the default.
                                                            rc = xmlDataReaderUtils.GetInt32(xmlDoc, xmlFileName, intro + tagName, "Max Num Prepare Writes",
                                                                ref AttrData.writeLimits.maxNumPreparedWrites, 1, 28, 5, moduleName);

                                                            if (rc == true)
                                                            {
                                                                // The display records are loaded first, and the
                                                                // value-match records are read only if every data
                                                                // set was stored without a false result.
                                                                rc = ReadDataSets(xmlFileName, xmlDoc, root);
                                                                if (rc == true)
                                                                {
                                                                    rc = ReadValueMatchDataSets(xmlFileName, xmlDoc, root);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches Load failures, such as a missing file or malformed XML, and
                // anything the nested reads throw, and reports the file name.
                string errMsg = "Error Reading XML File" + Environment.NewLine + ex.Message +
                    Environment.NewLine + xmlFileName + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);
                rc = false;
            }

            return (rc);
        }

        /// <summary>
        /// Stores one AttrUuid.Data per uuid element of each data_set into AttrUuid.dict. The
        /// sibling elements (indl, vdsp, vedt, udsc, vdsc, fore, back) are paired with the uuid by
        /// position i. Bad indent, display, edit or colour values are replaced with defaults, and
        /// rc takes whatever InvalidTagValueFound returns. A key that is empty, of odd length or
        /// already present stops all further reading with false.
        /// </summary>
        public bool ReadDataSets(string xmlFileName, XmlDocument xmlDocument, XmlNode rootNode)
        {
            bool rc = true;

            // tagField is updated before each field is parsed, so the catch blocks can report
            // which field failed.
            string tagField = "Unknown";

            try
            {
                foreach (XmlNode node in rootNode.SelectNodes("descendant::data_set"))
                {
                    // Only the first data_set_name is used, and every record in this set gets that
                    // name.
                    XmlNodeList dataSetNameNode = node.SelectNodes("data_set_name");

                    // These lists are parallel: entry i of each one describes the same UUID.
                    XmlNodeList uuidNode = node.SelectNodes("uuid");
                    XmlNodeList indentNode = node.SelectNodes("indl");
                    XmlNodeList valueDisplayNode = node.SelectNodes("vdsp");
                    XmlNodeList valueEditNode = node.SelectNodes("vedt");
                    XmlNodeList uuidDescNode = node.SelectNodes("udsc");
                    XmlNodeList valueDescNode = node.SelectNodes("vdsc");
                    XmlNodeList fgColorNode = node.SelectNodes("fore");
                    XmlNodeList bgColorNode = node.SelectNodes("back");

                    try
                    {
                        // The uuid count drives the loop. If any sibling list is shorter, its
                        // indexer returns null, the access throws, and the catch for this data set
                        // reports it.
                        for (int i = 0; i < uuidNode.Count; i++)
                        {
                            AttrUuid.Data uuidData = new AttrUuid.Data();

                            tagField = "Key";
                            // Every "0x" is removed before trimming, so "0x2A00" becomes the key
                            // "2A00".
                            uuidData.uuid = uuidNode[i].InnerText.Replace("0x", String.Empty).Trim();

                            if (uuidData.uuid.Length == 0)
                            {
                                rc = InvalidTagStringFound(tagField, xmlFileName, moduleName);
                                break;
                            }

                            // Keys must have an even length to convert to bytes; "0x2A0" leaves
                            // "2A0", which has length 3 and is rejected.
                            if ((uuidData.uuid.Length % 2) != 0)
                            {
                                rc = InvalidStringLengthFound(tagField, uuidData.uuid, xmlFileName, moduleName);
                                // The break leaves only the uuid loop, but rc is now false, so the
                                // check after the inner catch also ends the data_set loop.
                                break;
                            }
                     
                            tagField = "Indent Level";

                            try
                            {
                                // Convert.ToByte throws on text such as "300" (overflow) or "abc"
                                // (format), and the catch then sets the indent level to 0.
                                uuidData.indentLevel = Convert.ToByte(indentNode[i].InnerText.Trim());
                            }
                            catch (Exception ex)
                            {
                                rc = xmlDataReaderUtils.InvalidTagValueFound(tagField, xmlFileName, indentNode[i].InnerText.Trim(), 0.ToString(), ex.Message, moduleName);
                                uuidData.indentLevel = 0;
                            }

                            tagField = "Value Display";

                            string valueDsp = valueDisplayNode[i].InnerText.Trim();

                            // The match is case-sensitive: "hex" falls to the default branch and
                            // is stored as Hex.
                            switch (valueDsp)
                            {
                                case "Hex":
                                    uuidData.valueDsp = AttrData.ValueDisplay.Hex;
                                    break;

                                case "Dec":
                                    uuidData.valueDsp = AttrData.ValueDisplay.Dec;
                                    break;

                                case "Asc":
                                    uuidData.valueDsp = AttrData.ValueDisplay.Ascii;
                                    break;

                                default:
                                    rc = xmlDataReaderUtils.InvalidTagValueFound(tagField, xmlFileName, valueDisplayNode[i].InnerText.Trim(), AttrData.ValueDisplay.Hex.ToString(), null, moduleName);
                                    uuidData.valueDsp = AttrData.ValueDisplay.Hex;
                                    break;
                            }

                            tagField = "Value Edit";

                            string valueEdt = valueEditNode[i].InnerText.Trim();

                            // As with the display mode, anything other than exactly "Edit" or
                            // "Read" becomes Editable.
                            switch (valueEdt)
                            {
                                case "Edit":
                                    uuidData.valueEdit = AttrData.ValueEdit.Editable;
                                    break;

                                case "Read":
                                    uuidData.valueEdit = AttrData.ValueEdit.ReadOnly;
                                    break;

                                default:
                                    rc = xmlDataReaderUtils.InvalidTagValueFound(tagField, xmlFileName, valueEditNode[i].InnerText.Trim(), AttrData.ValueEdit.Editable.ToString(), null, moduleName);
                                    uuidData.valueEdit = AttrData.ValueEdit.Editable;
                                    break;
                            }

                            tagField = "Uuid Description";

                            uuidData.uuidDesc = uuidDescNode[i].InnerText.Trim();

                            tagField = "Value Description";

                            uuidData.valueDesc = valueDescNode[i].InnerText.Trim();

                            tagField = "Foreground Color";

                            // Color.FromName accepts any text, but an unknown name gives a color
                            // whose ToKnownColor() is 0, and that is used here to detect it.
                            Color clr = Color.FromName(fgColorNode[i].InnerText.Trim());

                            if (clr.ToKnownColor() == 0)
                            {
                                rc = xmlDataReaderUtils.InvalidTagValueFound(tagField, xmlFileName, fgColorNode[i].InnerText.Trim(), AttrData.defaultForeground.ToString(), null, moduleName);
                                uuidData.foreColor = AttrData.defaultForeground;
                            }
                            else
                            {
                                uuidData.foreColor = clr;
                            }

                            tagField = "Background Color";

                            clr = Color.FromName(bgColorNode[i].InnerText.Trim());

                            if (clr.ToKnownColor() == 0)
                            {
                                rc = xmlDataReaderUtils.InvalidTagValueFound(tagField, xmlFileName, bgColorNode[i].InnerText.Trim(), AttrData.defaultBackground.ToString(), null, moduleName);
                                uuidData.backColor = AttrData.defaultBackground;
                            }
                            else
                            {
                                uuidData.backColor = clr;
                            }

                            tagField = "Store Data Item";

                            try
                            {
                                // This takes the text of the first data_set_name. If the element
                                // is missing, Item(0) returns null, the access throws, and the
                                // fallback name is used.
                                uuidData.dataSetName = dataSetNameNode.Item(0).FirstChild.Value;
                            }
                            catch
                            {
                                uuidData.dataSetName = "Unknown Data Set Name";
                            }
                                                     
                            // WaitOne with no timeout blocks until this thread holds the mutex, so
                            // readers of AttrUuid.dict cannot see it mid-insert.
                            if (AttrUuid.dictAccess.WaitOne())
                            {
                                try
                                {
                                    // Dictionary.Add throws on a key already present, so a UUID
                                    // listed twice, in this set or an earlier one, is reported and
                                    // sets rc to false.
                                    AttrUuid.dict.Add(uuidData.uuid, uuidData);
                                }
                                catch (Exception ex)
                                {
                                    string errMsg = "XML File Data Error In The Data Sets Area" + Environment.NewLine + ex.Message +
                                        Environment.NewLine + "UUID = 0x" + uuidData.uuid +
                                        Environment.NewLine + "Data Set Name = " + uuidData.dataSetName +
                                        Environment.NewLine + "Tag Field = " + tagField +
                                        Environment.NewLine + xmlFileName + Environment.NewLine + moduleName + Environment.NewLine;

                                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);
                                    rc = false;
                                }

                                // This runs after either the try or the catch, so the mutex is
                                // released whether or not the insert succeeded.
                                AttrUuid.dictAccess.ReleaseMutex();
                            }

                            // rc may have been set to false by the insert or by an earlier
                            // InvalidTagValueFound call. In that case the record has already been
                            // stored, and the loop stops after it.
                            if (rc == false)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from missing sibling elements end up here, and XmlReadError's
                        // return becomes rc, which decides whether the next data_set is read.
                        rc = xmlDataReaderUtils.XmlReadError("Error Reading XML File In The Data Sets Area",
                        ex.Message, null, tagField, xmlFileName, moduleName);
                    }

                    if (rc == false)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures in selecting or iterating the data_set nodes themselves.
                rc = xmlDataReaderUtils.XmlReadError("Error Reading XML File In The Data Sets Area",
                    ex.Message, null, tagField, xmlFileName, moduleName);
            }

            return (rc);
        }

        /// <summary>
        /// Fills the two-level AttrUuidValMatch.dict from each vmatch_data_set: one VmDict per
        /// UUID, keyed by match value, with each value holding its description. The uuid, rval,
        /// value and vdsc elements are paired by position i. A value can be byte-reversed before it
        /// becomes a key, so lookups must use that same stored form. Empty or odd-length keys, or a
        /// duplicate value under the same UUID, stop all reading with false.
        /// </summary>
        public bool ReadValueMatchDataSets(string xmlFileName, XmlDocument xmlDocument, XmlNode rootNode)
        {
            bool rc = true;

            string tagField = "Unknown";

            try
            {
                foreach (XmlNode node in rootNode.SelectNodes("descendant::vmatch_data_set"))
                {
                    XmlNodeList vMatchDataSetNameNode = node.SelectNodes("vmatch_set_name");
                    XmlNodeList uuidNode = node.SelectNodes("uuid");
                    XmlNodeList rValNode = node.SelectNodes("rval");
                    XmlNodeList valueNode = node.SelectNodes("value");   // This is the match value for the UUID
                    XmlNodeList valueDescNode = node.SelectNodes("vdsc");
                    
                    try
                    {
                        // The value count drives the loop, so a shorter uuid, rval or vdsc list
                        // makes the indexer return null and throws into the catch for this set.
                        for (int i = 0; i < valueNode.Count; i++)
                        {
                            AttrUuidValMatch.Data matchData = new AttrUuidValMatch.Data();
                            
                            tagField = "Uuid (Key)";

                            // Every "0x" is removed before trimming, so "0x2A19" becomes "2A19",
                            // the key of the outer dictionary.
                            matchData.uuid = uuidNode[i].InnerText.Replace("0x", String.Empty).Trim();
                            
                            if (matchData.uuid.Length == 0)
                            {
                                rc = InvalidTagStringFound(tagField, xmlFileName, moduleName);
                                break;
                            }
                            
                            if ((matchData.uuid.Length % 2) != 0)
                            {
                                rc = InvalidStringLengthFound(tagField, matchData.uuid, xmlFileName, moduleName);
                                break;
                            }

                            // Check to see if the value has to be byte reversed.
                            tagField = "Rval";
                            
                            // The text is upper-cased so that both "y" and "Y" turn on reversal;
                            // any other text, including empty, leaves the value as written.
                            string rVal = rValNode[i].InnerText.Trim().ToUpper();

                            tagField = "Value (Key)";
                            
                            // This string becomes the inner dictionary key, so it needs the same
                            // even-length check as the UUID.
                            matchData.value = valueNode[i].InnerText.Replace("0x", String.Empty).Trim();
                            
                            if (matchData.value.Length == 0)
                            {
                                rc = InvalidTagStringFound(tagField, xmlFileName, moduleName);
                                break;
                            }
                            
                            if ((matchData.value.Length % 2) != 0)
                            {
                                rc = InvalidStringLengthFound(tagField, matchData.value, xmlFileName, moduleName);
                                break;
                            }

                            // Reverse the byte order of the value if the 'rval' tag is "Y".
                            if (rVal == "Y")
                            {
                                // The value is converted to bytes, their order is reversed and the
                                // string is rebuilt with DataUtils, so a two-byte value has its
                                // bytes swapped before it is stored as a key.
                                byte[] valueBytes = dataUtils.GetBytesFromString(matchData.value);
                                Array.Reverse(valueBytes);

                                matchData.value = dataUtils.GetStringFromBytes(valueBytes);
                            }

                            tagField = "Value Description";

                            matchData.valueDesc = valueDescNode[i].InnerText.Trim();

                            tagField = "Store Data Item";

                            try
                            {
                                // This takes the text of the first vmatch_set_name. If the element
                                // is missing, the null access throws and the fallback name is
                                // used.
                                matchData.vMatchSetName = vMatchDataSetNameNode.Item(0).FirstChild.Value;
                            }
                            catch
                            {
                                matchData.vMatchSetName = "Unknown Data Set Name";
                            }
                                                     
                            // Only the outer mutex is taken while inserting. GetUuidValueDesc
                            // takes this same mutex before any VmDict mutex, so it waits until the
                            // insert finishes.
                            if (AttrUuidValMatch.dictAccess.WaitOne())
                            {
                                try
                                {
                                    // The first value seen for a UUID creates its VmDict; for
                                    // example, two entries with uuid "2A19" and values "00" and
                                    // "01" give one VmDict holding two keys.
                                    if (AttrUuidValMatch.dict.ContainsKey(matchData.uuid) == false)
                                    {
                                        AttrUuidValMatch.VmDict vmd = new AttrUuidValMatch.VmDict();

                                        vmd.dict.Add(matchData.value, matchData);
                                        AttrUuidValMatch.dict.Add(matchData.uuid, vmd);
                                    }
                                    else
                                    {
                                        // Add throws if this value is already present for the
                                        // UUID, and the catch then reports the UUID, the value and
                                        // the set name.
                                        AttrUuidValMatch.dict[matchData.uuid].dict.Add(matchData.value, matchData);
                                    }
                                }
                                catch (Exception ex)
                                {
                                    string errMsg = "XML File Data Error" + Environment.NewLine + ex.Message +
                                        Environment.NewLine + "UUID = 0x" + matchData.uuid +
                                        Environment.NewLine + "Value = 0x" + matchData.value +
                                        Environment.NewLine + "Data Set Name = " + matchData.vMatchSetName +
                                        Environment.NewLine + "Tag Field = " + tagField +
                                        Environment.NewLine + xmlFileName + Environment.NewLine + moduleName + Environment.NewLine;

                                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);
                                    rc = false;
                                }

                                // This runs after either the try or the catch, so the mutex is
                                // released on both paths.
                                AttrUuidValMatch.dictAccess.ReleaseMutex();
                            }

                            if (rc == false)
                            {
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Two error paths run here: XmlReadError reports first, then a second
                        // message box is shown, and rc is forced to false whatever XmlReadError
                        // returned.
                        rc = xmlDataReaderUtils.XmlReadError("Error Reading XML File In The Value Match Data Sets Area",
                            ex.Message, null, tagField, xmlFileName, moduleName);

                        string errMsg = "Error Reading XML File" + Environment.NewLine + ex.Message +
                                        Environment.NewLine + "Tag Field = " + tagField +
                                        Environment.NewLine + xmlFileName + Environment.NewLine;

                        msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);
                        rc = false;
                    }

                    if (rc == false)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // This catches failures in selecting or iterating the vmatch_data_set nodes
                // themselves.
                rc = xmlDataReaderUtils.XmlReadError("Error Reading XML File In The Value Match Data Sets Area",
                    ex.Message, null, tagField, xmlFileName, moduleName);
            }

            return (rc);
        }

        /// <summary>
        /// This always returns false, so callers can assign the result to rc and break in one step.
        /// </summary>
        public bool InvalidStringLengthFound(string tagName, string invalidString, string xmlFileName, string callingModuleName)
        {
            string errMsg = "Invalid String Length In " + tagName + " String In XML File" + System.Environment.NewLine +
                "Invalid = " + invalidString + System.Environment.NewLine +
                "This String Must Be An Even Number Of Characters To Convert To Bytes" + System.Environment.NewLine;
            errMsg = errMsg + "XML Filename = " + xmlFileName + System.Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, callingModuleName);

            return false;
        }

        /// <summary>
        /// Like the length check, this always returns false after showing the message, and it is
        /// used for keys that are empty after the "0x" is removed and the text is trimmed.
        /// </summary>
        public bool InvalidTagStringFound(string tagName, string xmlFileName, string callingModuleName)
        {
            string errMsg = "Invalid " + tagName + " String In XML File" + System.Environment.NewLine + "This String Cannot Be Empty Or All White Space" + System.Environment.NewLine;
            errMsg = errMsg + "XML Filename = " + xmlFileName + System.Environment.NewLine;

            msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, callingModuleName);

            return false;
        }
    }
}
