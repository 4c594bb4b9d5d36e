using System.Collections.Generic;
using System.Threading;

namespace GaldaRo
{
    /// <summary>
    /// A thread-safe first-in first-out queue; RemoveQHead waits for an item.
    /// </summary>
    public class DataQueue<T>
    {
        private readonly Queue<T> queue = new Queue<T>();

        public void AddQTail(T item)
        {
            lock (queue)
            {
                queue.Enqueue(item);
                Monitor.Pulse(queue);
            }
        }

        /// <summary>
        /// False when nothing arrived within the timeout (milliseconds).
        /// </summary>
        public bool RemoveQHead(ref T item, int timeout)
        {
            lock (queue)
            {
                if (queue.Count == 0 && !Monitor.Wait(queue, timeout))
                {
                    return false;
                }
                if (queue.Count == 0)
                {
                    return false;
                }
                item = queue.Dequeue();
                return true;
            }
        }

        public int Count
        {
            get { lock (queue) { return queue.Count; } }
        }
    }
}
