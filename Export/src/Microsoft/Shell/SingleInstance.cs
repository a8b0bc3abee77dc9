using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;

namespace Microsoft.Shell
{
    /// <summary>
    /// Window message numbers, as NativeMethods.MessageHandler receives them.
    /// </summary>
    internal enum WM
    {
        NULL = 0x0000
    }

    /// <summary>
    /// Lets one copy of the application run per user. The first copy holds a named mutex; a later
    /// copy finds it taken, signals the first copy (whose SignalExternalCommandLineArgs then
    /// brings its window forward) and is told it is not the first.
    /// </summary>
    public static class SingleInstance<TApplication> where TApplication : Application, ISingleInstanceApp
    {
        private static Mutex singleInstanceMutex;
        private static EventWaitHandle signal;
        private static RegisteredWaitHandle signalWait;

        public static bool InitializeAsFirstInstance(string uniqueName)
        {
            string applicationIdentifier = uniqueName + Environment.UserName;
            bool firstInstance;
            singleInstanceMutex = new Mutex(true, applicationIdentifier, out firstInstance);
            signal = new EventWaitHandle(false, EventResetMode.AutoReset, applicationIdentifier + ":signal");
            if (firstInstance)
            {
                signalWait = ThreadPool.RegisterWaitForSingleObject(signal, (state, timedOut) => ActivateFirstInstance(), null, Timeout.Infinite, false);
            }
            else
            {
                signal.Set();
            }
            return firstInstance;
        }

        public static void Cleanup()
        {
            signalWait?.Unregister(null);
            signalWait = null;
            signal?.Close();
            signal = null;
            if (singleInstanceMutex != null)
            {
                singleInstanceMutex.Close();
                singleInstanceMutex = null;
            }
        }

        private static void ActivateFirstInstance()
        {
            var app = Application.Current as TApplication;
            app?.Dispatcher.BeginInvoke(new Action(() => app.SignalExternalCommandLineArgs(new List<string>())));
        }
    }
}
