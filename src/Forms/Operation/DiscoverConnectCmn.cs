


/*
 * Defines a nested state enum and a plain class holding one peripheral's address type, plus its
 * address as bytes and as text.
 */
namespace BTool.Forms.Operation
{
  public class DiscoverConnectCmn
  {

    #region Scan/Establish搜尋/建立 Object

    public enum Status
    {
      Idle,
      Scan,
      ScanCancel,
      GetSet,
      Establish,
      EstablishCancel,
      Terminate,
    }

    public class LinkPeripheral
    {
      public byte addrType;
      /// <summary>
      /// Starts as an empty array rather than null, so its length can be read before any address is
      /// assigned.
      /// </summary>
      public byte[] peripheralBDA = new byte[0];
      public string addrBDA = string.Empty;
    }

    #endregion
  }
}
