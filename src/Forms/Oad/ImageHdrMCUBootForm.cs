/*
 * Shows a copy of an MCUBoot header as HexFieldTable rows. The four version parts live in one
 * Tuple, so each of their setters builds a new Tuple that replaces only its own item. OK simply
 * closes, with no signature step.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GaldaRo;

namespace BTool.Forms.Oad
{
    /// <summary>
    /// The header of an MCUBoot image. Works on a copy: on OK the edited image is in the public
    /// image field; Cancel drops the edits.
    /// </summary>
    public class ImageHdrMCUBootForm : Form
    {
        private const string moduleName = "ImageHdrMCUBootForm";

        public ImageMCUBoot image;

        private ImageHdrMCUBootForm()
        {
        }

        public ImageHdrMCUBootForm(ImageMCUBoot myImage, DeviceForm deviceForm)
        {
            image = DataUtils.DeepCopy(myImage);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ImageHdrMCUBoot hdr = image.imageHdr;
            Tuple<byte, byte, ushort, uint> version = hdr.Version;
            HexFieldTable hdrFields = new HexFieldTable();
            hdrFields.Add("Magic", hdr.ih_magic, 8, value => hdr.ih_magic = (uint)value, null);
            hdrFields.Add("Load Address", hdr.ih_load_addr, 8, value => hdr.ih_load_addr = (uint)value, null);
            hdrFields.Add("Header Size", hdr.ih_hdr_size, 4, value => hdr.ih_hdr_size = (ushort)value, () => hdr.ih_hdr_size.ToString());
            hdrFields.Add("Protected TLV Size", hdr.ih_protect_tlv_size, 4, value => hdr.ih_protect_tlv_size = (ushort)value,
                () => hdr.ih_protect_tlv_size.ToString());
            hdrFields.Add("Image Size", hdr.ih_img_size, 8, value => hdr.ih_img_size = (uint)value, () => hdr.ih_img_size.ToString());
            hdrFields.Add("Flags", hdr.ih_flags, 8, value => hdr.ih_flags = (uint)value, null);
            hdrFields.Add("Version Major", version.Item1, 2,
                value => hdr.Version = Tuple.Create((byte)value, hdr.Version.Item2, hdr.Version.Item3, hdr.Version.Item4), null);
            hdrFields.Add("Version Minor", version.Item2, 2,
                value => hdr.Version = Tuple.Create(hdr.Version.Item1, (byte)value, hdr.Version.Item3, hdr.Version.Item4), null);
            hdrFields.Add("Revision", version.Item3, 4,
                value => hdr.Version = Tuple.Create(hdr.Version.Item1, hdr.Version.Item2, (ushort)value, hdr.Version.Item4), null);
            hdrFields.Add("Build Number", version.Item4, 8,
                value => hdr.Version = Tuple.Create(hdr.Version.Item1, hdr.Version.Item2, hdr.Version.Item3, (uint)value), null);
            hdrFields.Add("Pad", hdr.pad1, 8, value => hdr.pad1 = (uint)value, null);
            hdrFields.Add("Total Size", hdr.totalSize, 8, value => hdr.totalSize = (uint)value, () => hdr.totalSize.ToString());

            GroupBox gbHeader = new GroupBox { Text = "MCUBoot Image Header", Dock = DockStyle.Fill };
            gbHeader.Controls.Add(hdrFields);

            Button btnOk = new Button { Text = "OK", Size = new Size(100, 28), Location = new Point(100, 8) };
            btnOk.Click += (sender, e) => { DialogResult = DialogResult.OK; Close(); };
            Button btnCancel = new Button { Text = "Cancel", Size = new Size(100, 28), Location = new Point(250, 8), CausesValidation = false };
            btnCancel.Click += (sender, e) => { DialogResult = DialogResult.Cancel; Close(); };
            Panel plButtons = new Panel { Dock = DockStyle.Bottom, Height = 44 };
            plButtons.Controls.AddRange(new Control[] { btnOk, btnCancel });

            Controls.Add(gbHeader);
            Controls.Add(plButtons);

            Text = "MCUBoot Image Header";
            ClientSize = new Size(450, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            ShowInTaskbar = false;
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }
    }
}
