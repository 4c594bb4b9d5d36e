/*
 * Holds an MCUboot header and a byte list as an image whose type always reads MCUBOOT.
 */
using System;
using System.Collections.Generic;

namespace BTool
{
  [Serializable]
  public class ImageMCUBoot : IImage
  {
    // image for use
    public ImageHdrMCUBoot imageHdr = new ImageHdrMCUBoot();
    public List<byte> oadImage = new List<byte>();
    /// <summary>
    /// Length comes from the header's totalSize, not from oadImage's count.
    /// </summary>
    public uint length { get { return (imageHdr.totalSize); } }
    List<byte> IImage.oadImage { get { return (oadImage); } }
    public ImageType Type
    {
      get
      {
        return (ImageType.MCUBOOT);
      }
    }
  }
}
