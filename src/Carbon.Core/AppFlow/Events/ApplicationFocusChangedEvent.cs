/*
 * An event object carrying whether the application has gained or lost focus, fixed when it is
 * built.
 */
namespace Carbon.Core.AppFlow.Events
{
    public class ApplicationFocusChangedEvent
    {
        public enum FocusType
        {
            HasFocus,
            LostFocus
        }

        public ApplicationFocusChangedEvent(FocusType hasFocus)
        {
            HasFocus = hasFocus;
        }

        public FocusType HasFocus { get; }
    }
}
