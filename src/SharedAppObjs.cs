namespace BTool
{
    public class SharedAppObjs
    {
        private const string moduleName = "SharedAppObjs";

        public enum MsgType { Info, Warning, Error, RxDump, TxDump }

        /// <summary>
        /// Ble3 selects the newer device command set.
        /// </summary>
        public enum BleType { Ble, Ble3 }

        // Set from the command line.
        public static bool unitTest = false;
        public static BleType bleType = BleType.Ble;
        public static bool overwriteOadLog = false;
    }
}
