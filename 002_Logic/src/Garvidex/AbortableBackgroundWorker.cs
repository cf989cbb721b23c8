using System.ComponentModel;
using System.Threading;

namespace Garvidex.Classes
{
    /// <summary>
    /// A BackgroundWorker whose running DoWork can be stopped with Abort. An aborted worker is not
    /// reused; the form makes a new one.
    /// </summary>
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        private Thread workerThread;
        private readonly ManualResetEvent vege = new ManualResetEvent(true);
        private bool megszakitva;

        protected override void OnDoWork(DoWorkEventArgs e)
        {
            vege.Reset();
            workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                e.Cancel = true;
                Thread.ResetAbort();
            }
            finally
            {
                workerThread = null;
                vege.Set();
            }
        }

        /// <summary>
        /// A stopped run reports nothing, even if its work got to report before it ended.
        /// </summary>
        protected override void OnProgressChanged(ProgressChangedEventArgs e)
        {
            if (!megszakitva)
                base.OnProgressChanged(e);
        }

        /// <summary>
        /// Stops the running DoWork and returns once it has ended. An abort that arrives while the
        /// work is inside a catch block can be lost under Mono, so it is repeated until the work
        /// has ended.
        /// </summary>
        public void Abort()
        {
            megszakitva = true;
            Thread thread = workerThread;
            while (thread != null && !vege.WaitOne(100))
                thread.Abort();
        }
    }
}
