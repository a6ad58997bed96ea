/*
 * Command IDs for this package's three commands, in consecutive hex values.
 */
namespace Esri.prosdk_utilities
{
  internal static class PkgCmdIDList
  {
    public const int fixReferenceCommandID = 0x1000;
    public const int addIDsCommandID = 0x1001;
    public const int fixReferenceCommandSolutionID = 0x1002;
  }
}
