namespace ElvaRia.Desktop.Controllers
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Threading;

    /// <summary>
    /// The dispatch utility class.
    /// </summary>
    internal static class DispatchUtil
    {
        /// <summary>
        /// The dispose delay.
        /// </summary>
        private const int DISPOSE_DELAY = 2000;

        /// <summary>
        /// Disposes later in the UI.
        /// </summary>
        /// <param name="component">The component.</param>
        public static void DisposeLaterInUi(this FrameworkElement component)
        {
            // The wait runs on a pool thread, so the caller returns at once instead of blocking
            // for 2000 ms.
            ThreadPool.QueueUserWorkItem(
                (object callbackState) =>
                {
                    Thread.Sleep(DISPOSE_DELAY);

                    // Dispose the framework controller.
                    if ((component != null) &&
                        (component is IDisposable))
                    {
                        // Dispose runs on the UI thread because WPF elements belong to the thread
                        // that created them.
                        Action call = () =>
                        {
                            try
                            {
                                (component as IDisposable).Dispose();
                            }
                            catch
                            {
                            }
                        };

                        // Any exception from Dispose is swallowed.
                        call.Dispatch();
                    }
                });
        }

        /// <summary>
        /// Dispatches the specified callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public static void Dispatch(this Action callback)
        {
            // With no current Application there is no UI thread to run the callback on, and the
            // caller is told so.
            if (Application.Current == null)
            {
                throw new InvalidOperationException("No application is running to dispatch to.");
            }

            // Invoke is synchronous, so the calling thread waits until the callback finishes;
            // its exceptions reach the caller.
            Application.Current.Dispatcher.Invoke(callback);
        }
    }
}
