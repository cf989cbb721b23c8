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
                // A lost abort leaves the thread marked; the pool thread goes back clean.
                if ((Thread.CurrentThread.ThreadState & ThreadState.AbortRequested) != 0)
                    Thread.ResetAbort();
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
        /// has ended, and the generator also ends its run when it finds the abort still marked.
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
