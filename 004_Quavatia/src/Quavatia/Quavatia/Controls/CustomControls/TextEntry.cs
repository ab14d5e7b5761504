using Xamarin.Forms;

namespace Quavatia.CustomControls
{
    /// <summary>
    /// Text entry that EntryCompletedBehavior can follow (Entry already raises Completed).
    /// </summary>
    public class TextEntry : Entry, IEntryCompleted
    {
    }
}
