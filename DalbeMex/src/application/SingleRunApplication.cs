/*
 * Detects a second instance with a named system mutex: the constructor asks for ownership, which
 * is granted only if the mutex is new, and alreadyRunning reports the opposite. unLock releases
 * the mutex only if this instance created it, then closes and clears the handle, so later calls,
 * including the finalizer's, do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DalbeMex.application {
    public class SingleRunApplication {
        private Mutex mutex;
        private bool mutexCreated;

        /**
         * applicationName:
         * a unique value as name for the mutex/semaphore. The best is a GUID
         */
        public SingleRunApplication(String applicationName) {
            mutex = new Mutex(true, applicationName, out mutexCreated);
        }

        ~SingleRunApplication() {
            unLock();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void unLock() {
            if (mutex != null) {
                if (mutexCreated) {
                    Monitor.Enter(mutex);
                    try { mutex.ReleaseMutex(); } catch (ApplicationException) { }
                    Monitor.Exit(mutex);
                }
                mutex.Close();
                mutex = null;
            }
        }
                
        public bool alreadyRunning {
            get { return !mutexCreated; }
        }
    }
}
