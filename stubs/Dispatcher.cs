// Stand-in for WPF's Dispatcher, which this machine lacks: only what the view model calls.
using System;

namespace System.Windows.Threading
{
    /// <summary>
    /// One dispatcher per thread; Invoke runs the call at once on the calling thread, as WPF does
    /// when a thread invokes its own dispatcher.
    /// </summary>
    public class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        public static Dispatcher CurrentDispatcher => _current ??= new Dispatcher();

        public void Invoke(Action callback)
        {
            callback();
        }
    }
}
