/*
 * Lays out the four segment-info fields as HexFieldTable rows whose setters assign into the form's
 * segmentInfo field. The segment type's meaning comes from ImageHdrUtils.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BTool.Forms.Oad
{
    /// <summary>
    /// The segment info that starts every segment; embedded by the segment dialogs, edits go
    /// straight into the segment info given.
    /// </summary>
    public class SegmentInfoForm : Form
    {
        private const string moduleName = "SegmentInfoForm";

        private ImageHdr.SegmentInfo segmentInfo;
        private ImageHdrUtils imageHdrUtils;
        private HexFieldTable hexFields = new HexFieldTable();

        private SegmentInfoForm()
        {
        }

        public SegmentInfoForm(ref ImageHdr.SegmentInfo mySegmentInfo, DeviceForm deviceForm)
        {
            segmentInfo = mySegmentInfo;
            imageHdrUtils = new ImageHdrUtils(deviceForm);

            Text = "Segment Info";
            ClientSize = new Size(370, 103);
            // The hex widths of 2, 4, 2 and 8 digits match the byte, ushort, byte and uint casts
            // in the setters. Only the type and the payload length get a description; the length's
            // description is its decimal value.
            hexFields.Add("Segment Type", segmentInfo.segmentType, 2, value => segmentInfo.segmentType = (byte)value,
                () => imageHdrUtils.GetSegmentTypeStr(segmentInfo.segmentType));
            hexFields.Add("Wireless Tech", segmentInfo.wirelessTech, 4, value => segmentInfo.wirelessTech = (ushort)value, null);
            hexFields.Add("RFU", segmentInfo.rfu, 2, value => segmentInfo.rfu = (byte)value, null);
            hexFields.Add("Payload Length", segmentInfo.payloadLength, 8, value => segmentInfo.payloadLength = (uint)value,
                () => segmentInfo.payloadLength.ToString());
            Controls.Add(hexFields);
        }
    }
}
