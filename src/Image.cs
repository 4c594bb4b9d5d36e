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
  /// length comes from the header, not from oadImage.Count, so the two can differ.
  /// </summary>
  [Serializable]
  public class Image : IImage
  {
    // image for use
    public ImageHdr imageHdr = new ImageHdr();
    public List<byte> oadImage = new List<byte>();
    public uint length { get { return (imageHdr.length); } }
    List<byte> IImage.oadImage { get { return (oadImage); } }
    public ImageType Type
    {
      get
      {
        return (ImageType.BIM);
      }
    }
  }
}
