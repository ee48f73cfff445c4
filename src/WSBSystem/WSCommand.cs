/*
 * Turns a view-mode switch request into an OnViewModeSwitch broadcast through the shared event
 * hub.
 */
namespace WSBSystem
{
    public enum ViewMode
    {
        ListView,
        NoteView
    }

    public enum EditCmd
    {
        NoEditMode
    }

    public class WSCommand
    {
        public void RunSwitchViewMode(ViewMode mode, EditCmd editCmd)
        {
            WSSystem.GetSystem().GetEvent().NotifyViewModeSwitch(this, mode);
        }
    }
}
