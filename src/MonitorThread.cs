using System;
using System.Threading;
using System.Windows.Threading;
using UtilityClassLibrary;

namespace CMDB
{
    public class MonitorThread
    {
        /// <summary>
        /// Returning true ends the monitor loop; false keeps waiting for the next signal.
        /// </summary>
        public delegate bool MonitorThreadCallback();

        /// <summary>
        /// Names are machine-wide, so another process using the same names shares these events.
        /// </summary>
        private static string internalStopName = "CompoundDatabaseInternalStopEvent";
        private static string externalStopName = "CompoundDatabaseExternalStopEvent";

        private NamedEvent internalStop;
        private NamedEvent externalStop;


        private Thread thread;


        private MonitorThreadCallback callBack;


        /// <summary>
        /// Initializes a MonitorThread.
        /// </summary>
        public MonitorThread()
        {
            // This event is signalled by us to indicate that we are shutting down.  It is used
            // by our controlling process to aide in its cleanup.
            internalStop = new NamedEvent(false, false, internalStopName);

            // This event is signalled may be signalled by a controlling process to let us know that
            // it wants us to shutdown.
            externalStop = new NamedEvent(false, false, externalStopName);
        }



        //Monitors the shutdown events so that the application can release its database handles
        void ThreadBody()
        {
            App.SetThreadCultureInfo(Thread.CurrentThread);

            // The loop runs until a return; the flag is never cleared.
            bool done = true;

            while (done)
            {
                // WaitAny returns the index in this array, so the order here fixes the meaning of
                // cases 0 and 1 below.
                WaitHandle[] watchEvents = new WaitHandle[] { internalStop, externalStop };

                int obj = (int)WaitHandle.WaitTimeout;
                try
                {
                    // Waits with no timeout, so WaitTimeout can only remain if one of the
                    // exceptions below was caught.
                    obj = WaitHandle.WaitAny(watchEvents);
                }
                catch (AbandonedMutexException)
                {
                }
                catch (NotSupportedException)
                {
                }
                switch (obj)
                {
                    // Only the external event reaches the callback; the internal event, set by
                    // StopMonitoring, a timeout or an unknown index ends the thread without calling it.
                    case 0: //CMDB asked to close
                        return;
                    case 1: //CmdbPrep asked CMDB to close
                        break;
                    case (int)WaitHandle.WaitTimeout:
                        return;
                    default:
                        return;
                }

                if(callBack())
                    return;
            }
        }


        /// <summary>
        /// Starts the monitoring thread.
        /// </summary>
        /// <param name="d">This delegate is invoked when the external stop event is signalled.</param>
        public void StartMonitoring(MonitorThreadCallback d)
        {
            callBack = d;

            // The thread is not marked as a background thread, so it keeps the process alive until
            // it returns.
            thread = new Thread(ThreadBody);
            thread.Start();
        }


        /// <summary>
        /// Stops the monitoring thread and cleans up its resources.
        /// We must call this before our cleanup
        /// </summary>
        public void StopMonitoring()
        {
            // We use the internalStop event as an internal mechanism to
            // to get out of our loop.
            internalStop.Set();
        }
    }
}
