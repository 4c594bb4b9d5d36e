/*
 * Keeps a table of the GATT attributes seen on each connection, built from decoded HCI events on
 * the receive thread and shown in a details ListView on the UI thread. AddReply applies each event
 * under a lock on attrDict. A command status event only records the accepted opcode through
 * SetCmd, and later read and read-by-type responses depend on that opcode to find their handle or
 * meaning, so it must arrive first. GetDataAttr creates entries on first sight, and SetUuid and
 * SetValue fill them using AttrUuid.dict. UpdateView copies the table into list items, and column
 * clicks re-sort the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GaldaRo;

namespace BTool
{
    /// <summary>
    /// The attribute table of the connected peripherals, filled from the discovery and read
    /// responses, and the list that shows it.
    /// </summary>
    public partial class AttrData
    {
        private const string moduleName = "AttrData";

        /// <summary>
        /// One attribute. uuidHex is the UUID most significant byte first without separators
        /// ("2902"), as AttrUuid.dict keys it; value is a byte string in the order received.
        /// </summary>
        public class DataAttr
        {
            public string key = string.Empty;
            public ushort connHandle;
            public ushort handle;
            public string uuid = string.Empty;
            public string uuidHex = string.Empty;
            public string uuidDesc = string.Empty;
            public string value = string.Empty;
            public string valueDesc = string.Empty;
            public string properties = string.Empty;
            public byte indentLevel;
            public ValueDisplay valueDsp = ValueDisplay.Hex;
            public Color foreColor = defaultForeground;
            public Color backColor = defaultBackground;
        }

        /// <summary>
        /// Sorted by key, that is by connection and then handle; lock it to use it off the receive
        /// thread.
        /// </summary>
        public SortedDictionary<string, DataAttr> attrDict = new SortedDictionary<string, DataAttr>(StringComparer.Ordinal);
        public ListView listView = new ListView();

        /// <summary>
        /// Only used to read the handle of the read command that was just accepted.
        /// </summary>
        private Forms.DeviceForm devForm;
        private ListViewSort listViewSort = new ListViewSort();
        private DataUtils dataUtils = new DataUtils();
        private DeviceFormUtils devUtils = new DeviceFormUtils();
        private AttrUuidValMatchUtils attrUuidValMatchUtils = new AttrUuidValMatchUtils();
        /// <summary>
        /// Index i names bit i of a characteristic declaration's properties byte, lowest bit first.
        /// </summary>
        private static readonly string[] propertyNames = { "Broadcast", "Read", "WriteNoRsp", "Write", "Notify", "Indicate", "AuthWrite", "ExtProps" };
        /// <summary>
        /// These are byte strings in received order, the form that SetUuid takes.
        /// </summary>
        private const string primaryServiceUuid = "00:28";
        private const string charDeclarationUuid = "03:28";

        // The last command the device accepted, and the handle that a read response belongs to.
        private ushort cmdOpCode;
        private ushort readHandle;
        /// <summary>
        /// False until the first blob of the current read arrives. Each new command clears it, so
        /// the next long read starts a fresh value.
        /// </summary>
        private bool readBlobStarted;

        public AttrData(Forms.DeviceForm deviceForm)
        {
            devForm = deviceForm;
            listView.Dock = DockStyle.Fill;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.GridLines = true;
            listView.HideSelection = false;
            // The columns must stay in the same order as the sub-items in UpdateView, because
            // sorting goes by column index.
            listView.Columns.Add("Key", columns.keyWidth);
            listView.Columns.Add("Conn Handle", columns.connHandleWidth);
            listView.Columns.Add("Handle", columns.handleWidth);
            listView.Columns.Add("UUID", columns.uuidWidth);
            listView.Columns.Add("UUID Description", columns.uuidDescWidth);
            listView.Columns.Add("Value", columns.valueWidth);
            listView.Columns.Add("Value Description", columns.valueDescWidth);
            listView.Columns.Add("Properties", columns.propertiesWidth);
            listView.ColumnClick += ListView_ColumnClick;
        }

        /// <summary>
        /// Takes what a decoded event tells about the attributes of a link; true when the table
        /// changed. Runs on the receive thread.
        /// </summary>
        public bool AddReply(HCIReplies hciReplies)
        {
            HCIReplies.HCI_LE_ExtEvent ext = hciReplies.hciLeExtEvent;
            // Events with any other status, procedure-complete included, leave the table
            // untouched.
            if (ext == null || ext.header.eventStatus != BLEEventStatus.SUCCESS)
            {
                return false;
            }
            // The lock is held for the whole update, so UpdateView never sees an entry that is
            // only half filled.
            lock (attrDict)
            {
                int count = attrDict.Count;
                if (ext.gapHciCmdStat != null)
                {
                    // A command status changes no entry, so it reports no change.
                    SetCmd(ext.gapHciCmdStat.cmdOpCode);
                    return false;
                }
                else if (ext.gapTerminateLink != null)
                {
                    // The keys are copied with ToList first, because removing from a
                    // SortedDictionary while enumerating it throws.
                    foreach (string key in attrDict.Where(p => p.Value.connHandle == ext.gapTerminateLink.connHandle).Select(p => p.Key).ToList())
                    {
                        attrDict.Remove(key);
                    }
                    // True only when the link that ended had entries.
                    return attrDict.Count != count;
                }
                else if (ext.attFindInfoRsp != null)
                {
                    HCIReplies.HCI_LE_ExtEvent.ATT_FindInfoRsp rsp = ext.attFindInfoRsp;
                    // handle and uuid are parallel arrays: entry i of one belongs to entry i of
                    // the other.
                    for (int i = 0; i < rsp.handle.Length; i++)
                    {
                        SetUuid(GetDataAttr(rsp.attMsgHdr.connHandle, rsp.handle[i]), rsp.uuid[i]);
                    }
                }
                else if (ext.attFindByTypeValueRsp != null)
                {
                    HCIReplies.HCI_LE_ExtEvent.ATT_FindByTypeValueRsp rsp = ext.attFindByTypeValueRsp;
                    // Each returned handle is set up as a primary service declaration. This
                    // response carries no value for it.
                    foreach (ushort handle in rsp.handle)
                    {
                        SetUuid(GetDataAttr(rsp.attMsgHdr.connHandle, handle), primaryServiceUuid);
                    }
                }
                else if (ext.attReadByGrpTypeRsp != null)
                {
                    HCIReplies.HCI_LE_ExtEvent.ATT_ReadByGrpTypeRsp rsp = ext.attReadByGrpTypeRsp;
                    // value[i] is the group's value, stored on the declaration at handle[i].
                    for (int i = 0; i < rsp.handle.Length; i++)
                    {
                        DataAttr dataAttr = GetDataAttr(rsp.attMsgHdr.connHandle, rsp.handle[i]);
                        SetUuid(dataAttr, primaryServiceUuid);
                        SetValue(dataAttr, rsp.value[i]);
                    }
                }
                else if (ext.attReadByTypeRsp != null)
                {
                    AddReadByTypeRsp(ext.attReadByTypeRsp);
                }
                else if (ext.attReadRsp != null && readHandle != 0)
                {
                    // The handle comes from SetCmd. With readHandle at 0 this branch is skipped,
                    // and the reply falls through to the branches below.
                    SetValue(GetDataAttr(ext.attReadRsp.attMsgHdr.connHandle, readHandle), ext.attReadRsp.value);
                }
                else if (ext.attReadBlobRsp != null && readHandle != 0)
                {
                    DataAttr dataAttr = GetDataAttr(ext.attReadBlobRsp.attMsgHdr.connHandle, readHandle);
                    // The first blob replaces the stored value, and later blobs are appended after
                    // a colon: "01:02" then "03" gives "01:02:03". The length test avoids a
                    // leading colon.
                    SetValue(dataAttr, readBlobStarted && dataAttr.value.Length > 0 ? dataAttr.value + ":" + ext.attReadBlobRsp.value : ext.attReadBlobRsp.value);
                    readBlobStarted = true;
                }
                else if (ext.attHandleValueNotification != null)
                {
                    // Notifications and indications name their own handle, so they do not depend
                    // on readHandle.
                    SetValue(GetDataAttr(ext.attHandleValueNotification.attMsgHdr.connHandle, ext.attHandleValueNotification.handle), ext.attHandleValueNotification.value);
                }
                else if (ext.attHandleValueIndication != null)
                {
                    SetValue(GetDataAttr(ext.attHandleValueIndication.attMsgHdr.connHandle, ext.attHandleValueIndication.handle), ext.attHandleValueIndication.value);
                }
                else
                {
                    return false;
                }
            }
            // Any event that reached a branch counts as a change, even when no entry was new.
            return true;
        }

        /// <summary>
        /// A read response does not name its handle: it belongs to the read command that the
        /// device last accepted, sent from the device window's command object.
        /// </summary>
        private void SetCmd(ushort opCode)
        {
            cmdOpCode = opCode;
            readBlobStarted = false;
            // Each of the four opcodes is paired with the device window command object whose
            // handle it read. Any other command sets readHandle to 0, so read responses are not
            // attributed to a handle.
            switch (opCode)
            {
                case 0xFD8A:
                    readHandle = devForm.GATT_ReadCharValue.handle;
                    break;
                case 0xFD8C:
                    readHandle = devForm.GATT_ReadLongCharValue.handle;
                    break;
                case 0xFDBC:
                    readHandle = devForm.GATT_ReadCharDesc.handle;
                    break;
                case 0xFDBE:
                    readHandle = devForm.GATT_ReadLongCharDesc.handle;
                    break;
                default:
                    readHandle = 0;
                    break;
            }
        }

        /// <summary>
        /// Answering a characteristic discovery (GATT_DiscAllChars, GATT_DiscCharsByUUID) each value
        /// is a declaration: properties, value handle, value UUID. Otherwise the values are read
        /// values of their handles.
        /// </summary>
        private void AddReadByTypeRsp(HCIReplies.HCI_LE_ExtEvent.ATT_ReadByTypeRsp rsp)
        {
            // Discovery responses and read responses arrive in the same form, and only the opcode
            // recorded by SetCmd tells them apart.
            bool charDiscovery = cmdOpCode == 0xFDB2 || cmdOpCode == 0xFD88;
            for (int i = 0; i < rsp.handle.Length; i++)
            {
                DataAttr dataAttr = GetDataAttr(rsp.attMsgHdr.connHandle, rsp.handle[i]);
                byte[] bytes = devUtils.String2Bytes_LSBMSB(rsp.value[i], 16);
                // A 5-byte value is the properties byte, a two-byte handle and a 16-bit UUID; a
                // 19-byte value has a 128-bit UUID instead. A value of any other length is stored
                // only as a value.
                if (charDiscovery && (bytes.Length == 5 || bytes.Length == 19))
                {
                    // Bit i of bytes[0] keeps propertyNames[i]. For 0x12, bits 1 and 4 are set,
                    // giving "Read Notify".
                    string properties = string.Join(" ", propertyNames.Where((name, bit) => (bytes[0] & (1 << bit)) != 0));
                    SetUuid(dataAttr, charDeclarationUuid);
                    dataAttr.properties = properties;
                    // The value handle is little-endian: bytes 0x25, 0x00 give 0x0025. The value
                    // attribute is created here if discovery has not reached it yet.
                    DataAttr valueAttr = GetDataAttr(rsp.attMsgHdr.connHandle, (ushort)(bytes[1] | (bytes[2] << 8)));
                    // The bytes after the handle become the value attribute's UUID, kept in
                    // received order.
                    SetUuid(valueAttr, devUtils.BuildDataStr(bytes.Skip(3).ToArray()));
                    valueAttr.properties = properties;
                }
                // The declaration also keeps its raw value, whether or not it was decoded above.
                SetValue(dataAttr, rsp.value[i]);
            }
        }

        private DataAttr GetDataAttr(ushort connHandle, ushort handle)
        {
            // Fixed-width upper-case hex makes ordinal order equal numeric order: connection 1,
            // handle 0x25 gives "0001_0025", which sorts before "0001_0100".
            string key = connHandle.ToString("X4") + "_" + handle.ToString("X4");
            DataAttr dataAttr;
            if (!attrDict.TryGetValue(key, out dataAttr))
            {
                // A new entry has empty strings and default colours until SetUuid and SetValue
                // fill it.
                dataAttr = new DataAttr { key = key, connHandle = connHandle, handle = handle };
                attrDict.Add(key, dataAttr);
            }
            return dataAttr;
        }

        /// <summary>
        /// uuid is a byte string in the order received; description, colours, indent and value
        /// display come from AttrUuid.dict.
        /// </summary>
        private void SetUuid(DataAttr dataAttr, string uuid)
        {
            dataAttr.uuidHex = dataUtils.GetStringFromBytes(devUtils.String2Bytes_LSBMSB(uuid, 16), string.Empty, true);
            dataAttr.uuid = "0x" + dataAttr.uuidHex;
            AttrUuid.Data uuidData = GetUuidData(dataAttr.uuidHex);
            // A UUID missing from the dictionary gets "Unknown" and the default indent, colours
            // and hex display.
            dataAttr.uuidDesc = uuidData != null ? uuidData.uuidDesc : "Unknown";
            dataAttr.indentLevel = uuidData != null ? uuidData.indentLevel : unknownIndentLevel;
            dataAttr.foreColor = uuidData != null ? uuidData.foreColor : defaultForeground;
            dataAttr.backColor = uuidData != null ? uuidData.backColor : defaultBackground;
            dataAttr.valueDsp = uuidData != null ? uuidData.valueDsp : ValueDisplay.Hex;
            // The value is described again because it may have been stored before the UUID was
            // known, for example from a read done before discovery.
            SetValue(dataAttr, dataAttr.value);
        }

        private void SetValue(DataAttr dataAttr, string value)
        {
            dataAttr.value = value;
            // The match utility is tried first with the UUID and the value's bytes. The
            // dictionary's fixed description is used only when the utility returns nothing.
            string valueDesc = attrUuidValMatchUtils.GetUuidValueDesc(dataAttr.uuidHex,
                dataUtils.GetStringFromBytes(devUtils.String2Bytes_LSBMSB(value, 16)));
            AttrUuid.Data uuidData = GetUuidData(dataAttr.uuidHex);
            dataAttr.valueDesc = valueDesc.Length > 0 || uuidData == null ? valueDesc : uuidData.valueDesc;
        }

        private AttrUuid.Data GetUuidData(string uuidHex)
        {
            AttrUuid.Data uuidData = null;
            // The dictionary is read only while its mutex is held, and the mutex is released right
            // after the lookup. A null result means that the UUID is not listed.
            if (AttrUuid.dictAccess.WaitOne())
            {
                AttrUuid.dict.TryGetValue(uuidHex, out uuidData);
                AttrUuid.dictAccess.ReleaseMutex();
            }
            return uuidData;
        }

        /// <summary>
        /// Fills the list again from attrDict; call on the UI thread.
        /// </summary>
        public void UpdateView()
        {
            List<ListViewItem> items = new List<ListViewItem>();
            // Only building the items needs the lock. The ListView is changed after the lock is
            // released, so redrawing does not hold up the receive thread.
            lock (attrDict)
            {
                foreach (DataAttr dataAttr in attrDict.Values)
                {
                    // The sub-items follow the constructor's column order. The UUID description is
                    // indented four spaces per level, so level 2 adds eight spaces.
                    ListViewItem item = new ListViewItem(new string[]
                    {
                        dataAttr.key,
                        "0x" + dataAttr.connHandle.ToString("X4"),
                        "0x" + dataAttr.handle.ToString("X4"),
                        dataAttr.uuid,
                        new string(' ', dataAttr.indentLevel * 4) + dataAttr.uuidDesc,
                        GetValueStr(dataAttr),
                        dataAttr.valueDesc,
                        dataAttr.properties,
                    });
                    item.ForeColor = dataAttr.foreColor;
                    item.BackColor = dataAttr.backColor;
                    items.Add(item);
                }
            }
            // BeginUpdate and EndUpdate hold off repainting while the list is cleared and
            // refilled.
            listView.BeginUpdate();
            listView.Items.Clear();
            listView.Items.AddRange(items.ToArray());
            listView.EndUpdate();
        }

        private string GetValueStr(DataAttr dataAttr)
        {
            byte[] bytes = devUtils.String2Bytes_LSBMSB(dataAttr.value, 16);
            switch (dataAttr.valueDsp)
            {
                case ValueDisplay.Ascii:
                    return Encoding.ASCII.GetString(bytes);
                case ValueDisplay.Dec:
                    // Dec reads 1 to 8 bytes as a little-endian unsigned number: bytes 0x10, 0x27
                    // give 0x2710, which is 10000. Empty or longer values fall back to the stored
                    // string, as Hex does.
                    if (bytes.Length > 0 && bytes.Length <= 8)
                    {
                        return bytes.Select((b, i) => (ulong)b << (8 * i)).Aggregate((a, b) => a | b).ToString();
                    }
                    break;
            }
            return dataAttr.value;
        }

        /// <summary>
        /// Until a column is clicked the list keeps the table's order; a second click on the same
        /// column reverses it.
        /// </summary>
        private void ListView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            // Clicking column 3 sorts ascending, a second click sorts descending, and a third
            // sorts ascending again. Clicking a different column starts again at ascending.
            listViewSort.Order = e.Column == listViewSort.SortColumn && listViewSort.Order == SortOrder.Ascending ?
                SortOrder.Descending : SortOrder.Ascending;
            listViewSort.SortColumn = e.Column;
            listView.ListViewItemSorter = listViewSort;
            listView.Sort();
        }
    }
}
