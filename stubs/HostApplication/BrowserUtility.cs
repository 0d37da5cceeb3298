// Stand-in for the host's journal state (Autodesk.Revit.UI.BrowserUtility): whether a journal
// replay is under way.
namespace Autodesk.Revit.UI
{
    public static class BrowserUtility
    {
        /// <summary>No journal is replayed here.</summary>
        public static bool IsJournalReplaying()
        {
            return false;
        }
    }
}
