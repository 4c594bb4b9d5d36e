namespace BTool
{
    public class DisplayCmdUtils
    {
        private const string moduleName = "DisplayCmdUtils";

        public const string BlankNameStr = "";

        private const int nameWidth = 20;

        /// <summary>
        /// " Name                : " with the name padded to the name column; a blank name gives
        /// spaces of the same width.
        /// </summary>
        public string AddName(string name)
        {
            return " " + name.PadRight(nameWidth) + ((name == BlankNameStr) ? "  " : ": ");
        }
    }
}
