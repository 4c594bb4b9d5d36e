using System.Collections.Generic;

namespace BTool
{
    /// <summary>
    /// Keeps the command-line arguments and sets the switches they name: "unittest",
    /// "ble3" and "overwriteoadlog" (case does not matter; a leading '-' or '/' is allowed).
    /// </summary>
    public class CmdLineArgs
    {
        private const string moduleName = "CmdLineArgs";

        public List<string> args = new List<string>();

        public void Set(string[] cmdArgs)
        {
            args.Clear();
            args.AddRange(cmdArgs);
            foreach (string arg in cmdArgs)
            {
                switch (arg.TrimStart('-', '/').ToLowerInvariant())
                {
                    case "unittest":
                        SharedAppObjs.unitTest = true;
                        break;
                    case "ble3":
                        SharedAppObjs.bleType = SharedAppObjs.BleType.Ble3;
                        break;
                    case "overwriteoadlog":
                        SharedAppObjs.overwriteOadLog = true;
                        break;
                }
            }
        }
    }
}
