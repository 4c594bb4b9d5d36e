/*
 * Looks up the description stored for a UUID and value pair in the shared two-level
 * AttrUuidValMatch table, which GattUuidXmlDataReader fills. GetUuidValueDesc takes the outer
 * static mutex, finds that UUID's VmDict, then takes the VmDict's own mutex before reading the
 * value key. It returns an empty string when either key is absent or a lookup throws, and shows an
 * error box when one throws.
 */
using System;

using GaldaRo;

namespace BTool
{
    public class AttrUuidValMatchUtils
    {
        private const string moduleName = "AttrUuidValMatchUtils";

        private MsgBox msgBox = new MsgBox();

        public string GetUuidValueDesc(string uuidKey, string valueKey)
        {
            string valueDesc = String.Empty;

            if (AttrUuidValMatch.dictAccess.WaitOne())
            {
                try
                {
                    if (AttrUuidValMatch.dict.ContainsKey(uuidKey))
                    {
                        AttrUuidValMatch.VmDict vmd = AttrUuidValMatch.dict[uuidKey];

                        // The outer mutex stays held while this one is taken, so any code taking
                        // both should use the same outer-then-inner order to avoid deadlock.
                        if (vmd.dictAccess.WaitOne())
                        {
                            try
                            {
                                if (vmd.dict.ContainsKey(valueKey))
                                {
                                    valueDesc = vmd.dict[valueKey].valueDesc;
                                }
                            }
                            catch (Exception ex)
                            {
                                string errMsg = "UUID Value Desc Service Data VmDictionary Access Error" +
                                    Environment.NewLine + "Problem With Value Description" + Environment.NewLine + ex.Message + Environment.NewLine;

                                msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);

                                valueDesc = String.Empty;
                            }

                            // This runs after either the try or the catch, so the inner mutex is
                            // released on both paths, and before the outer one.
                            vmd.dictAccess.ReleaseMutex();
                        }
                    }
                }
                catch (Exception ex)
                {
                    string errMsg = "UUID Value Desc Service Data Dictionary Access Error" +
                        Environment.NewLine + "Problem With Value Description" + Environment.NewLine + ex.Message + Environment.NewLine;

                    msgBox.UserMsgBox(SharedObjects.mainWin, MsgBox.MsgTypes.Error, errMsg, moduleName);

                    valueDesc = String.Empty;
                }
                
                AttrUuidValMatch.dictAccess.ReleaseMutex();
            }

            return (valueDesc);
        }
    }
}
