/*
 * Enumerates handle indices: Exit, Pause, Data and Custom take 0–3; Timeout is 258.
 */
namespace GaldaRo
{
    public class SharedThreadObjs
    {
        private const string moduleName = "SharedThreadObjs";

        public enum HandleIndex { Handle_Exit, Handle_Pause, Handle_Data, Handle_Custom, Handle_Timeout = 258 };
    }
}
