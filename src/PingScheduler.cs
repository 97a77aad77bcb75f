/*
 * Queues article ping requests and sends them from one background thread. The static methods all
 * forward to a single shared Worker, so every caller in the process feeds the same queue. Adding a
 * message starts the worker if needed. The thread drains the queue one message at a time, pausing
 * 50 ms between messages and polling every second when idle. It keeps going until Stop clears the
 * running flag and waits for the thread to end.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;

namespace NorteNor.Modules.xBlog
{
    public class PingScheduler
    {
        /// <summary>
        /// Created once per process with the type; AssignMessage runs Start lazily, so calling
        /// Start explicitly is optional.
        /// </summary>
        private static Worker worker = new Worker();

        public static int AssignMessage(PingArticleInfo message)
        {
            return worker.AssignMessage(message);
        }

        public static void Start()
        {
            worker.Start();
        }

        public static void Stop()
        {
            worker.Stop();
        }

        public static int Count()
        {
            return worker.Count;
        }

        /// <summary>
        ///  内部类
        /// </summary>
        sealed class Worker
        {
            public Worker()
            { }

            private Thread worker;
            private Queue<PingArticleInfo> queueMessage;
            private bool working = false;
            /// <summary>
            /// Guards the queue, the running flag during start, and thread creation; Monitor locks
            /// are re-entrant, so AssignMessage can call Start and Count while already holding it.
            /// </summary>
            private readonly object syncRoot = new object();
            /// <summary>
            /// 消息队列数量
            /// </summary>
            public int Count
            {
                get { lock (syncRoot) { return queueMessage.Count; } }
            }

            public void Start()
            {
                lock (syncRoot)
                {
                    if (!working)
                    {
                        working = true;
                        // A fresh queue is made on each start, so messages still queued when the
                        // worker was stopped are dropped.
                        queueMessage = new Queue<PingArticleInfo>();
                        worker = new Thread(WorkerHandler);
                        worker.IsBackground = true;
                        worker.Priority = ThreadPriority.BelowNormal;
                        worker.Start();
                    }
                }
            }

            public void Stop()
            {
                if (working)
                {
                    working = false;
                    worker.Join();
                }
            }

            public int AssignMessage(PingArticleInfo message)
            {
                lock (syncRoot)
                {
                    Start();

                    queueMessage.Enqueue(message);
                    // Returns the queue length after this message was added, read under the same
                    // lock.
                    return Count;
                }
            }

            ~Worker()
            {
                Stop();
            }

            private void WorkerHandler()
            {
                working = true;

                while (working)
                {
                    while (Count > 0)
                    {
                        try
                        {
                            PingArticleInfo message;
                            lock (syncRoot)
                            {
                                message = queueMessage.Dequeue();
                            }
                            PingHelper objPing = new PingHelper(message);
                            objPing.SendPing(message.Urls);
                        }
                        catch (Exception)
                        {
                        }
                        finally
                        {
                            Thread.Sleep(50);
                        }
                    }
                    Thread.Sleep(1000);
                }
            }

        }


    }
}
