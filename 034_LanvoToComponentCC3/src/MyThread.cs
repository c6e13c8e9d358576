/*
 * Runs a subclass's Run method on a background thread, so the thread does not keep the process
 * alive. Start sets the running flag and starts the thread. Stop only clears the flag, so Run must
 * poll Isrunning to finish. Terminating is always called when Run ends or is aborted.
 */
using System;
using System.Threading;
using System.Runtime;
using System.Net.Sockets;
using LanvoTo.Component.CC3.FrameTypes;
using PRITANEX.Logger;

namespace LanvoTo.Component.CC3
{
    public abstract class MyThread
    {
        private static Log logger = LogHandler.CreateLogger("cc3.thread");

        private bool running;
        private Thread thread;

        protected String name;

        public MyThread(String name)
        {
            this.name = name;
            running = false;
            thread = new Thread(this.TheWorker);
            thread.IsBackground = true;
        }

        protected Boolean Isrunning
        {
            get
            {
                return running;
            }
        }

        public void TheWorker()
        {
            try
            {
                Thread.CurrentThread.Name = name;
                Run();
            }
            catch (ThreadAbortException)
            {
            }
            finally
            {
                Terminating();
            }
        }

        public abstract void Run();

        public virtual void Terminating()
        {
        }

        /// <summary>
        /// A Thread can be started only once, so calling Start twice on an instance throws.
        /// </summary>
        public void Start()
        {
            // Set before the thread starts, so the cached header layout is ready when the thread
            // sends its first reply.
            Converter.headerFieldInfos = FieldOrderReflection.GetFieldInfos(typeof(FrameHeader));
            running = true;
            thread.Start();
        }

        public virtual void Stop()
        {
            this.running = false;
        }
    }
}
