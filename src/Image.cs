/*
 * Holds a header and a byte list as an image whose type always reads BIM.
 */
using System;
using System.Collections.Generic;

namespace BTool
{
  [Serializable]
  public class Image : IImage
  {
    // image for use
    public ImageHdr imageHdr = new ImageHdr();
    public List<byte> oadImage = new List<byte>();
    /// <summary>
    /// Length comes from the header, not from the byte list's count.
    /// </summary>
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
