/*
 * Declares delegate types taking zero, one or two arguments, and static triggers that invoke such
 * a delegate only when it is non-null, so an event field without subscribers can be raised without
 * a null check at each call site.
 */
namespace PelmeLix
{
    /// <summary>The platform's event delegates, and a trigger that raises an event when it has subscribers.</summary>
    public class EventManager
    {
        public delegate void eventHandler();
        public delegate void eventHandlerWithOneArg<T>(T _arg);
        public delegate void eventHandlerWithTwoArg<T1, T2>(T1 _arg1, T2 _arg2);

        public static void EventTrigger(eventHandler _event)
        {
            // Subscribers run in the order they were added; an exception thrown by one stops the
            // rest.
            if (_event != null)
                _event();
        }

        public static void EventTrigger<T>(eventHandlerWithOneArg<T> _event, T _arg)
        {
            if (_event != null)
                _event(_arg);
        }

        public static void EventTrigger<T1, T2>(eventHandlerWithTwoArg<T1, T2> _event, T1 _arg1, T2 _arg2)
        {
            if (_event != null)
                _event(_arg1, _arg2);
        }
    }
}
