// No command uses this namespace yet; it is declared because SendCmds.2.cs imports it.
namespace HCICmds.Controller
{
}
