using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using BTool.Forms;
using GaldaRo;
using X = System.Console;
using S = System.String;
using I = System.Int32;
using OadAttrs = BTool.OadAttrInfo;

namespace BTool
{
  /// <summary>
  /// length is the header's totalSize, not the size of the oadImage list.
  /// </summary>
  [Serializable]
  public class ImageMCUBoot : IImage
  {
    // image for use
    public ImageHdrMCUBoot imageHdr = new ImageHdrMCUBoot();
    public List<byte> oadImage = new List<byte>();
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
