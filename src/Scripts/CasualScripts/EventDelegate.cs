/*
 * Extension methods that invoke an EventDelegate of zero to three parameters, but only when it is
 * non-null.
 */
namespace TankMerger
{
    public static class EventExtensions
    {
        public static void Fire(this EventDelegate eventDelegate)
        {
            // The delegate arrives as a parameter, so the check and the call see the same value
            // even if handlers change in between.
            if (eventDelegate != null)
                eventDelegate();
        }
        public static void Fire<T>(this EventDelegate<T> eventDelegate, T param)
        {
            if (eventDelegate != null)
                eventDelegate(param);
        }
        public static void Fire<T, U>(this EventDelegate<T, U> eventDelegate, T param1, U param2)
        {
            if (eventDelegate != null)
                eventDelegate(param1, param2);
        }
        public static void Fire<T, U, W>(this EventDelegate<T, U, W> eventDelegate, T param1, U param2, W param3)
        {
            if (eventDelegate != null)
                eventDelegate(param1, param2, param3);
        }
    }
}
