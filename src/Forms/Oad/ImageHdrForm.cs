/*
 * Edits a deep copy of an Image. Each header, image-info and version-info field is a HexFieldTable
 * row given a setter for its member. Each segment in the list opens a dialog chosen by its type,
 * and that dialog's segment replaces the list entry on OK. The bytes covered by the signature are
 * recorded at construction. On OK, if the image carries security info and those bytes have
 * changed, UpdateSignature is called, and if it fails the dialog stays open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms.Oad
{
    /// <summary>
    /// The header of a BIM image and its segments. Works on a copy: on OK the edited image is in
    /// the public image field, re-signed when what its signature covers was edited; Cancel drops
    /// the edits.
    /// </summary>
    public class ImageHdrForm : Form
    {
        private const string moduleName = "ImageHdrForm";

        public Image image;

        private DeviceForm devForm;
        private ImageHdrUtils imageHdrUtils;
        private DisplayUtils displayUtils = new DisplayUtils();
        private ListView lvSegments = new ListView();
        private byte[] signedBytes;

        private ImageHdrForm()
        {
        }

        public ImageHdrForm(Image myImage, DeviceForm deviceForm)
        {
            // Edits go to the copy, so Cancel leaves the caller's image untouched. signedBytes is
            // taken before any edit, to compare against on OK.
            image = DataUtils.DeepCopy(myImage);
            devForm = deviceForm;
            imageHdrUtils = new ImageHdrUtils(deviceForm);
            signedBytes = SignedBytes();
            InitializeComponent();
            LoadSegments();
        }

        private void InitializeComponent()
        {
            ImageHdr hdr = image.imageHdr;
            HexFieldTable hdrFields = new HexFieldTable();
            hdrFields.Add("Image ID", ToUInt64(hdr.imageId), 16, value => hdr.imageId = FromUInt64(value), () => ImageIdStr(hdr.imageId));
            hdrFields.Add("CRC", hdr.crc, 8, value => hdr.crc = (uint)value, null);
            hdrFields.Add("BIM Version", hdr.bimVersion, 2, value => hdr.bimVersion = (byte)value, () => hdr.bimVersion.ToString());
            hdrFields.Add("Metadata Version", hdr.metadataVersion, 2, value => hdr.metadataVersion = (byte)value, () => hdr.metadataVersion.ToString());
            hdrFields.Add("Wireless Tech", hdr.wirelessTech, 4, value => hdr.wirelessTech = (ushort)value, () => WirelessTechStr(hdr.wirelessTech));
            hdrFields.Add("Image Validation", hdr.imageValidation, 8, value => hdr.imageValidation = (uint)value,
                () => imageHdrUtils.GetImageValidationStr(hdr.imageValidation));
            hdrFields.Add("Length", hdr.length, 8, value => hdr.length = (uint)value, () => hdr.length.ToString());
            hdrFields.Add("Entry Address", hdr.entryAddr, 8, value => hdr.entryAddr = (uint)value, null);
            hdrFields.Add("End Address", hdr.endAddr, 8, value => hdr.endAddr = (uint)value, null);
            hdrFields.Add("Header Length", hdr.headerLen, 4, value => hdr.headerLen = (ushort)value, () => hdr.headerLen.ToString());
            hdrFields.Add("RFU", hdr.rfu, 4, value => hdr.rfu = (ushort)value, null);

            HexFieldTable infoFields = new HexFieldTable();
            ImageHdr.ImageInfo info = hdr.imageInfo;
            ImageHdr.VersionInfo version = hdr.versionInfo;
            infoFields.Add("Copy Status", info.copyStatus, 2, value => info.copyStatus = (byte)value, () => imageHdrUtils.GetCopyStatusStr(info.copyStatus));
            infoFields.Add("CRC Status", info.crcStatus, 2, value => info.crcStatus = (byte)value,
                () => imageHdrUtils.GetCrcStatusStr((byte)(info.crcStatus & ImageHdr.ImageInfo.CrcStatusMask)));
            infoFields.Add("Image Type", info.imageType, 2, value => info.imageType = (byte)value, () => imageHdrUtils.GetImageTypeStr(info.imageType));
            infoFields.Add("Image Number", info.imageNumber, 2, value => info.imageNumber = (byte)value, null);
            infoFields.Add("Stack Major", version.stackMajor, 2, value => version.stackMajor = (byte)value, null);
            infoFields.Add("Stack Minor", version.stackMinor, 2, value => version.stackMinor = (byte)value, null);
            infoFields.Add("App Major", version.appMajor, 2, value => version.appMajor = (byte)value, null);
            infoFields.Add("App Minor", version.appMinor, 2, value => version.appMinor = (byte)value, null);

            GroupBox gbHeader = new GroupBox { Text = "Image Header", Dock = DockStyle.Fill };
            gbHeader.Controls.Add(hdrFields);
            GroupBox gbInfo = new GroupBox { Text = "Image Info / Version Info", Dock = DockStyle.Fill };
            gbInfo.Controls.Add(infoFields);
            TableLayoutPanel tlpFields = new TableLayoutPanel { ColumnCount = 2, Dock = DockStyle.Top, Height = 330 };
            tlpFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 55));
            tlpFields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 45));
            tlpFields.Controls.Add(gbHeader, 0, 0);
            tlpFields.Controls.Add(gbInfo, 1, 0);

            lvSegments.Dock = DockStyle.Fill;
            lvSegments.View = View.Details;
            lvSegments.FullRowSelect = true;
            lvSegments.MultiSelect = false;
            lvSegments.HideSelection = false;
            lvSegments.Columns.Add("#", 30);
            lvSegments.Columns.Add("Segment Type", 200);
            lvSegments.Columns.Add("Wireless Tech", 100);
            lvSegments.Columns.Add("Payload Length", 120);
            lvSegments.DoubleClick += (sender, e) => OpenSegment();
            GroupBox gbSegments = new GroupBox { Text = "Segments", Dock = DockStyle.Fill };
            gbSegments.Controls.Add(lvSegments);

            Button btnSegment = new Button { Text = "Segment...", Size = new Size(100, 28), Location = new Point(12, 8) };
            btnSegment.Click += (sender, e) => OpenSegment();
            Button btnOk = new Button { Text = "OK", Size = new Size(100, 28), Location = new Point(560, 8) };
            btnOk.Click += btnOk_Click;
            Button btnCancel = new Button { Text = "Cancel", Size = new Size(100, 28), Location = new Point(680, 8), CausesValidation = false };
            btnCancel.Click += (sender, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Panel plButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            plButtons.Controls.AddRange(new Control[] { btnSegment, btnOk, btnCancel });

            Controls.Add(gbSegments);
            Controls.Add(tlpFields);
            Controls.Add(plButtons);

            Text = "Image Header";
            ClientSize = new Size(800, 540);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        private void LoadSegments()
        {
            // Rows are rebuilt in list order, so row i is segmentsList[i]; OpenSegment and the
            // reselect after an edit rely on this. A null list leaves the view empty. The payload
            // length is shown in hex and in decimal, for example "0x00000100 (256)".
            lvSegments.Items.Clear();
            if (image.imageHdr.segmentsList == null)
            {
                return;
            }
            for (int i = 0; i < image.imageHdr.segmentsList.Count; i++)
            {
                ImageHdr.SegmentInfo segmentInfo = image.imageHdr.segmentsList[i].segmentInfo;
                lvSegments.Items.Add(new ListViewItem(new string[] {
                    i.ToString(),
                    "0x" + segmentInfo.segmentType.ToString("X2") + " " + imageHdrUtils.GetSegmentTypeStr(segmentInfo.segmentType),
                    "0x" + segmentInfo.wirelessTech.ToString("X4"),
                    "0x" + segmentInfo.payloadLength.ToString("X8") + " (" + segmentInfo.payloadLength + ")" }));
            }
        }

        // Opens the dialog of the selected segment's type; its edits replace the segment on OK.
        private void OpenSegment()
        {
            // With no row selected nothing happens. Only the three segment types below have a
            // dialog; any other type leaves edited null and the segment as it was.
            if (lvSegments.SelectedIndices.Count == 0)
            {
                return;
            }
            int index = lvSegments.SelectedIndices[0];
            ImageHdr.Segment segment = image.imageHdr.segmentsList[index];
            ImageHdr.Segment edited = null;
            switch (segment.segmentInfo.segmentType)
            {
                case (byte)ImageHdr.SegmentType.ContiguousImage:
                    using (ContiguousImageForm form = new ContiguousImageForm(segment, devForm))
                    {
                        // The dialog's segment is taken only on OK; any other result leaves edited
                        // null.
                        edited = (form.ShowDialog(this) == DialogResult.OK) ? form.segment : null;
                    }
                    break;
                case (byte)ImageHdr.SegmentType.NonContiguousImage:
                    using (NonContiguousImageForm form = new NonContiguousImageForm(segment, devForm))
                    {
                        edited = (form.ShowDialog(this) == DialogResult.OK) ? form.segment : null;
                    }
                    break;
                case (byte)ImageHdr.SegmentType.SecurityImage:
                    using (SecurityInfoForm form = new SecurityInfoForm(segment, devForm))
                    {
                        edited = (form.ShowDialog(this) == DialogResult.OK) ? form.segment : null;
                    }
                    break;
            }
            if (edited != null)
            {
                // The list is reloaded to show the new values, and the same row is selected again,
                // since the index is unchanged.
                image.imageHdr.segmentsList[index] = edited;
                LoadSegments();
                lvSegments.Items[index].Selected = true;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            ImageHdr.SecurityInfo securityInfo = null;
            // Short-circuit order: UpdateSignature runs only when security info is found and not
            // null and the signed bytes differ from those taken at construction. If it returns
            // false, the return leaves DialogResult unset and the dialog open. In every other case
            // the dialog closes with OK.
            if (imageHdrUtils.FindSecurityInfo(image, ref securityInfo) && (securityInfo != null)
                && !SignedBytes().SequenceEqual(signedBytes)
                && !new OadDownload(devForm).UpdateSignature(image, OadAttrInfo.SecurityType.Secure1))
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        // The image as written without its id, crc, copy and crc status and the signature.
        private byte[] SignedBytes()
        {
            using (MemoryStream ms = new MemoryStream())
            using (BinaryWriter bw = new BinaryWriter(ms))
            {
                imageHdrUtils.Write(bw, image, string.Empty, true);
                bw.Flush();
                return ms.ToArray();
            }
        }

        private string WirelessTechStr(ushort wirelessTech)
        {
            // DisplayWirelessTech fills a text box and label pair. Throwaway controls are used,
            // and only the label's text is kept before both are disposed.
            using (TextBox tb = new TextBox())
            using (Label lbl = new Label())
            {
                imageHdrUtils.DisplayWirelessTech(tb, lbl, wirelessTech);
                return lbl.Text;
            }
        }

        private static string ImageIdStr(byte[] imageId)
        {
            // Only printable ASCII from 0x20 to 0x7E is kept; every other byte shows as '.', and
            // the result is quoted. For example, the bytes 'O', 'A', 'D', 0x00 give "OAD.".
            StringBuilder sb = new StringBuilder("\"");
            foreach (byte b in imageId)
            {
                sb.Append(((b >= 0x20) && (b < 0x7F)) ? (char)b : '.');
            }
            return sb.Append("\"").ToString();
        }

        // The image id as one number, its first byte most significant, so it reads as stored.
        private static ulong ToUInt64(byte[] bytes)
        {
            // Each byte is shifted in below the earlier ones; for example, {0x12, 0x34} gives
            // 0x1234.
            ulong value = 0;
            foreach (byte b in bytes)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        private static byte[] FromUInt64(ulong value)
        {
            // Filled from the last byte back, taking the low byte of value each time. For example,
            // 0x1234 puts 0x34 in the last byte, 0x12 before it, and zeros in the rest, the
            // reverse of ToUInt64.
            byte[] bytes = new byte[ImageHdr.ImageIdLength];
            for (int i = bytes.Length - 1; i >= 0; i--, value >>= 8)
            {
                bytes[i] = (byte)value;
            }
            return bytes;
        }
    }
}
