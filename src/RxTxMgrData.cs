/*
 * Groups one incoming and one outgoing data record into a single struct value.
 */
namespace BTool {
	public struct RxTxMgrData {
		public RxDataIn rxDataIn;
		public TxDataOut txDataOut;
	}
}
