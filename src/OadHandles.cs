
/*
 * Scans the attribute table for one connection and collects the handles OadAttrInfo holds. GetOad
 * records the handle of each identify, block and control characteristic it finds by UUID. It uses
 * the Characteristic state to catch the configuration descriptor that follows each one, and
 * succeeds once the control descriptor is seen. GetReset makes a single pass for the startReset
 * UUID. Both methods first replace the caller's OadAttrInfo with a new one built from the stored
 * device form, and then compare against that object's UUIDs.
 */
using System.Collections.Generic;

namespace BTool
{
    public class OadHandles
    {
        private const string moduleName = "OadHandles";
        /// <summary>
        /// Private, so outside code must supply a DeviceForm, which is needed to build each
        /// OadAttrInfo.
        /// </summary>
        OadHandles() { }
        public OadHandles(BTool.Forms.DeviceForm deviceForm)
        {
            this.devForm = deviceForm;
        }

        public bool GetOad(AttrData attrData, ushort connHandle, ref OadAttrInfo oadAttrInfo)
        {
            bool retVal = false;

            // Replaced even when nothing matches, so on a false return the caller holds a new
            // object, not the one it passed in.
            oadAttrInfo = new OadAttrInfo(devForm);

            if (attrData.attrDict != null && attrData.attrDict.Count > 0)
            {
                // Records whose configuration descriptor is awaited; it stays set across unrelated
                // attributes until a CharCfgUuid entry arrives.
                Characteristic pendingChar = Characteristic.Searching;
                foreach (KeyValuePair<string, AttrData.DataAttr> sPair in attrData.attrDict)
                {
                    AttrData.DataAttr dataAttr = sPair.Value;
                    if (connHandle == dataAttr.connHandle)
                    {
                        // Descriptor matching depends on attrDict's enumeration order placing each
                        // descriptor after its characteristic; for example, identify at handle
                        // 0x0021 followed by a CharCfgUuid entry at 0x0022 sets the identify
                        // cfgHandle to 0x0022.
                        if (dataAttr.uuidHex == oadAttrInfo.imageIdentify.charCfgInfo.uuid)
                        {
                            pendingChar = Characteristic.Identify;
                            oadAttrInfo.imageIdentify.charCfgInfo.handle = dataAttr.handle;
                        }
                        else if (dataAttr.uuidHex == oadAttrInfo.imageBlock.charCfgInfo.uuid)
                        {
                            pendingChar = Characteristic.Block;
                            oadAttrInfo.imageBlock.charCfgInfo.handle = dataAttr.handle;
                        }
                        else if (dataAttr.uuidHex == oadAttrInfo.imageControl.charCfgInfo.uuid)
                        {
                            pendingChar = Characteristic.Control;
                            oadAttrInfo.imageControl.charCfgInfo.handle = dataAttr.handle;
                        }
                        else
                        {
                            // A new characteristic match overrides the pending state, so a
                            // characteristic whose descriptor has not appeared before the next
                            // match keeps no cfgHandle.
                            switch (pendingChar)
                            {
                                case Characteristic.Searching:
                                    break;
                                case Characteristic.Identify:
                                    if (dataAttr.uuidHex == OadAttrInfo.CharCfgUuid)
                                    {
                                        oadAttrInfo.imageIdentify.charCfgInfo.cfgHandle = dataAttr.handle;
                                        pendingChar = Characteristic.Searching;
                                    }
                                    break;
                                case Characteristic.Block:
                                    if (dataAttr.uuidHex == OadAttrInfo.CharCfgUuid)
                                    {
                                        oadAttrInfo.imageBlock.charCfgInfo.cfgHandle = dataAttr.handle;
                                        pendingChar = Characteristic.Searching;
                                    }
                                    break;
                                case Characteristic.Control:
                                    if (dataAttr.uuidHex == OadAttrInfo.CharCfgUuid)
                                    {
                                        oadAttrInfo.imageControl.charCfgInfo.cfgHandle = dataAttr.handle;
                                        pendingChar = Characteristic.Searching;
                                        // Success rests only on the control descriptor; the
                                        // identify and block handles may still be unset when this
                                        // returns true.
                                        retVal = true;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Set only by the public constructor and passed to every OadAttrInfo this class creates.
        /// </summary>
        private BTool.Forms.DeviceForm devForm;

        public bool GetReset(AttrData attrData, ushort connHandle, ref OadAttrInfo oadAttrInfo)
        {
            bool retVal = false;

            oadAttrInfo = new OadAttrInfo(devForm);

            if (attrData.attrDict != null && attrData.attrDict.Count > 0)
            {
                foreach (KeyValuePair<string, AttrData.DataAttr> sPair in attrData.attrDict)
                {
                    AttrData.DataAttr dataAttr = sPair.Value;
                    if (    connHandle == dataAttr.connHandle
                        && dataAttr.uuidHex == oadAttrInfo.startReset.charCfgInfo.uuid
                        )
                    {
                        // The match is stored as cfgHandle, not handle, and the loop stops at the
                        // first match for the connection.
                        oadAttrInfo.startReset.charCfgInfo.cfgHandle = dataAttr.handle;
                        retVal = true;
                        break;
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Scan states for GetOad; Searching means no descriptor is awaited.
        /// </summary>
        private enum Characteristic : int
        {
            Searching = 0,
            Identify,
            Block,
            Control
        }
    }
}
