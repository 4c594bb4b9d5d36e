using System.IO;
using BTool.Forms;
using OadAttrs = BTool.OadAttrInfo;
using GaldaRo;

namespace BTool
{
  /// <summary>
  /// Builds the image identify payload from an image header, in BIM or MCUBoot layout.
  /// </summary>
  public class ImageIdentify
  {
    private OadUtils oadUtils;

    // image header utilities
    public ImageHdrUtils imageHdrUtils;

    // attribute info
    public OadAttrs.CharCfgInfo charCfgInfo = new OadAttrs.CharCfgInfo();
    public DataUtils dataUtils = new DataUtils();
    

    private ImageIdentify() { }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="deviceForm"></param>
    public ImageIdentify(DeviceForm deviceForm)
    {
      // imageHdrUtils must exist before Write, which uses it to serialise the image and version
      // info.
      imageHdrUtils = new ImageHdrUtils(deviceForm);
      oadUtils = new OadUtils(deviceForm);

      // initialize attribute info
      // - byte array to string in fwd byte order
      charCfgInfo.uuid = dataUtils.GetStringFromBytes(oadUtils.TiBaseUuid128Fwd((ushort)OadAttrs.ServiceDescUuid.Image_Identify_UUID), string.Empty, false);
    }


    /// <summary>
    /// Loads port of the image identify with an image header
    /// </summary>
    /// <param name="imageHdr">image header</param>
    /// <param name="securityType">secure or not</param>
    /// <param name="securityInfo">signing info</param>
    /// <param name="oadMetadata">image identify payload</param>
    public void Load(ImageHdr imageHdr, OadAttrs.SecurityType securityType, ImageHdr.SecurityInfo securityInfo, ref OadMetadata oadMetadata)
    {
      oadMetadata.imageId = imageHdr.imageId;
      oadMetadata.bimVersion = imageHdr.bimVersion;
      oadMetadata.metadataVersion = imageHdr.metadataVersion;
      oadMetadata.imageInfo = imageHdr.imageInfo;
      oadMetadata.length = imageHdr.length;
      oadMetadata.versionInfo = imageHdr.versionInfo;

      // Security info is copied only for Secure1, and then by reference, so later edits to
      // securityInfo show in the metadata.
      if (securityInfo != null && securityType == OadAttrs.SecurityType.Secure1)
      {
        oadMetadata.securityInfo = securityInfo;
      }
    }

    /// <summary>
    /// MCUBoot metadata never takes security info, whatever securityType holds.
    /// </summary>
    public void Load(ImageHdrMCUBoot imageHdr, OadAttrs.SecurityType securityType, ImageHdr.SecurityInfo securityInfo, ref OadMetadataMCUBoot oadMetadata)
    {
      oadMetadata.ih_magic = imageHdr.ih_magic;
      oadMetadata.ih_load_addr = imageHdr.ih_load_addr;
      oadMetadata.ih_hdr_size = imageHdr.ih_hdr_size;
      oadMetadata.ih_protect_tlv_size = imageHdr.ih_protect_tlv_size;
      oadMetadata.totalSize = imageHdr.totalSize;
      oadMetadata.ih_flags = imageHdr.ih_flags;
      oadMetadata.ih_ver = imageHdr.ih_ver;
      oadMetadata.pad1 = imageHdr.pad1;

      if (securityInfo != null)
      {
        // N/A
      }
    }


    /// <summary>
    /// Writes out the image identify for BIM Compliant Image ONLY
    /// </summary>
    /// <param name="bwImage">stream to place image in</param>
    /// <param name="securityType">Secure or not</param>
    /// <param name="oadMetadata">image data to pack in the stream</param>
    /// <param name="update">controls whether to update the security info</param>
    public void Write(BinaryWriter bwImage, OadAttrs.SecurityType securityType, OadMetadata oadMetadata, bool update = false)
    {
      MemoryStream imageMem = new MemoryStream();
      BinaryWriter bwImageMem = new BinaryWriter(imageMem);

      // The field order here is the wire order of the identify payload; all multi-byte values are
      // little-endian from BinaryWriter.
      bwImageMem.Write(oadMetadata.imageId);
      bwImageMem.Write(oadMetadata.bimVersion);
      bwImageMem.Write(oadMetadata.metadataVersion);
      // The false argument changes how imageInfo is serialised for the identify payload; the
      // header writer in imageHdrUtils defines what it leaves out.
      imageHdrUtils.Write(bwImageMem, oadMetadata.imageInfo, false);
      bwImageMem.Write(oadMetadata.length);
      imageHdrUtils.Write(bwImageMem, oadMetadata.versionInfo);

      bwImageMem.Flush();

      //copy to the images
      bwImage.Write(imageMem.ToArray());
    }

    /// <summary>
    /// Writes out the image identify for MCU BOOT Compliant Image ONLY
    /// </summary>
    /// <param name="bwImage">stream to place image in</param>
    /// <param name="securityType">Secure or not</param>
    /// <param name="oadMetadata">image data to pack in the stream</param>
    /// <param name="update">controls whether to update the security info</param>
    public void Write(BinaryWriter bwImage, OadAttrs.SecurityType securityType, OadMetadataMCUBoot oadMetadata, bool update = false)
    {
      MemoryStream imageMem = new MemoryStream();
      BinaryWriter bwImageMem = new BinaryWriter(imageMem);

      // Written fields are 4+4+2+2+4+4+8+4 = 32 bytes, in declared order.
      bwImageMem.Write(oadMetadata.ih_magic);
      bwImageMem.Write(oadMetadata.ih_load_addr);
      bwImageMem.Write(oadMetadata.ih_hdr_size);
      bwImageMem.Write(oadMetadata.ih_protect_tlv_size);
      bwImageMem.Write(oadMetadata.totalSize);
      bwImageMem.Write(oadMetadata.ih_flags);
      bwImageMem.Write(oadMetadata.ih_ver);
      bwImageMem.Write(oadMetadata.pad1);

      bwImageMem.Flush();

      //copy to the images
      bwImage.Write(imageMem.ToArray());
    }


    // types
    public class OadMetadata
    {
      /// <summary>
      /// imageId is written as is, so it must stay 8 bytes to keep the layout fixed.
      /// </summary>
      public byte[] imageId = new byte[8];
      public byte bimVersion;
      public byte metadataVersion;
      public ImageHdr.ImageInfo imageInfo = new ImageHdr.ImageInfo();
      public uint length;
      public ImageHdr.VersionInfo versionInfo = new ImageHdr.VersionInfo();
      public ImageHdr.SecurityInfo securityInfo;
    }

    public class OadMetadataMCUBoot
    {
      public uint ih_magic;
      public uint ih_load_addr;
      public ushort ih_hdr_size;
      public ushort ih_protect_tlv_size;
      public uint totalSize;
      public uint ih_flags;
      public ulong ih_ver;
      public uint pad1;
    }
  }
}
