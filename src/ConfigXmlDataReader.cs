/*
 * Reads the general settings from an XML file into the static fields of ConfigData. Read loads the
 * document and checks its version, and only if that passes does ReadGeneral run. ReadGeneral
 * writes max_scan_responses and then ota_max_pdu_size, each through the ref fields, with the
 * bounds and default that ConfigData defines. Any failure is reported to the user and makes the
 * result false.
 */
using System;
using System.Xml;

using GaldaRo;


namespace BTool
{
    /// <summary>
    /// This class is used to extract information from the 'BTool_Dataset.xml'. It is used to extract the
    /// data from the 'general_cfg_data' tags. The 'general_cfg_data' tags are used to configure general
    /// configuration information.
    /// </summary>
    public class ConfigXmlDataReader
    {
        private const string moduleName = "ConfigXmlDataReader";

        private const string xmlFormatVersion = "1.00.01";

        public DataUtils dataUtils = new DataUtils();

        private MsgBox msgBox = new MsgBox();

        private XmlDataReaderUtils xmlDataReaderUtils = new XmlDataReaderUtils();

        public bool Read(string xmlFileName)
        {
            bool rc = true;

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver set, external resources such as DTDs or entities that the file
                // refers to are not fetched while it loads.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(xmlFileName);

                string tagField = "Version Number";

                // The result of the version check is kept in rc, so a version mismatch returns
                // false and leaves ConfigData unchanged.
                if ((rc = xmlDataReaderUtils.VerifyVersion(xmlDoc, xmlFileName, "version", tagField, xmlFormatVersion, moduleName)) == true)
                {
                    rc = ReadGeneral(xmlFileName, xmlDoc);
                }
            }
            catch (Exception ex)
            {
                // This catches Load failures, such as a missing file or malformed XML, as well as
                // anything ReadGeneral lets through.
                string errMsg = "Error Reading XML File" + Environment.NewLine + ex.Message +
                    Environment.NewLine + xmlFileName + Environment.NewLine;

                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);
                rc = false;
            }

            return (rc);
        }

        private bool ReadGeneral(string xmlFileName, XmlDocument xmlDocument)
        {
            bool rc = true;

            string tagField = "Unknown";

            try
            {
                /* The 'general_cfg_data' tags are used to configure general configuration information. */
                string intro = "descendant::general_cfg_data/";

                tagField = "max_scan_responses";

                // The ref argument writes straight into the static ConfigData field. The next
                // three arguments are the Min, Max and Default constants for that field.
                if ((rc = xmlDataReaderUtils.GetByte(xmlDocument, xmlFileName, intro + tagField,
                    tagField, ref ConfigData.maxScanResponses, ConfigData.MinScanResponses, ConfigData.MaxScanResponses, ConfigData.DefaultMaxScanResponses, moduleName)) == true)
                {
                    // The PDU size is read only if the scan-response read returned true, so one
                    // bad tag stops the rest.
                    tagField = "ota_max_pdu_size";

                    rc = xmlDataReaderUtils.GetByte(xmlDocument, xmlFileName, intro + tagField,
                    tagField, ref ConfigData.otaMaxPduSize, ConfigData.MinOtaMaxPduSize, ConfigData.MaxOtaMaxPduSize, ConfigData.DefaultOtaMaxPduSize, moduleName);
                }
            }
            catch (Exception ex)
            {
                // tagField holds the last tag that was attempted, so the error names the field
                // where reading stopped.
                rc = xmlDataReaderUtils.XmlReadError("Error Reading XML File In The General Area", ex.Message,
                    null, tagField, xmlFileName, moduleName);
            }

            return (rc);
        }
    }
}
