/*
 * Runs the subscribed DoWork handlers once on a new thread and reports through IsRunning whether
 * the most recently started thread is still alive.
 */
using System.Threading;

namespace NetTG
{
    public class BackgroundWorker
    {
        private Thread _innerThread = null;
        public void RunWorker()
        {
            // With no handler subscribed, no thread is created and IsRunning stays false.
            if (_DoWork != null)
            {
                // Each call creates a fresh thread, and IsRunning tracks only this latest one.
                _innerThread = new Thread(() => { _DoWork(); });
                _innerThread.Start();
            }
        }
        public bool IsRunning
        {
            get
            {
                if (_innerThread != null)
                {
                    return _innerThread.IsAlive;
                }
                return false;
            }
        }
        public delegate void DoWorkEventHandler();
        private DoWorkEventHandler _DoWork;
        public event DoWorkEventHandler DoWork
        {
            add { _DoWork += value; }
            remove { _DoWork -= value; }
        }
    }
}
