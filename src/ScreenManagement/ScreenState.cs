/*
 * Screen lifecycle: transitioning on, active, transitioning off, hidden.
 */
namespace ScreenManagement
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}
