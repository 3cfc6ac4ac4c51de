/*
 * Sealed generic event type that holds a lock object and a list of receivers kept as weak
 * references, which do not keep their targets alive.
 */
using System;

namespace IapExtension
{
    public sealed class Event<T>
    {
        private readonly object _updateReceiversLock = new object();

        /// <summary>
        /// 接收者订阅者列表，允许多个接受者订阅同一个事件。
        /// </summary>
        private readonly System.Collections.Generic.List<WeakReference> _receivers = new System.Collections.Generic.List<WeakReference>();
        public Event()
        {
        }
    }
}
