// Stand-in for the host's journal state (Autodesk.Revit.UI.BrowserUtility): whether a journal
// replay is under way.
namespace Autodesk.Revit.UI
{
    public static class BrowserUtility
    {
        /// <summary>Set by the host (or a test) while a journal is replayed; false by default.</summary>
        public static bool JournalReplaying { get; set; }

        public static bool IsJournalReplaying()
        {
            return JournalReplaying;
        }
    }
}
