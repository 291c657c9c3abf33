/*
 * Raises an event on the thread of a given Dispatcher, always passing the sender fixed at
 * construction. Subscribers register through Handler; fireEvent runs them directly when already on
 * that thread and otherwise marshals the call there.
 */
using System;
using System.Windows.Threading;

namespace DalroFen.util
{
    /// <summary>
    /// 执行绘制线程的事件
    /// </summary>
    public class DispatcherEventHandler<T> where T : EventArgs
    {

        private event EventHandler<T> valueChange;

        private Dispatcher dispatcher;

        private Object sender;
        public DispatcherEventHandler(Object sender, Dispatcher dispatcher)
        {
           
            this.dispatcher = dispatcher;
            this.sender = sender;
        }

        public event EventHandler<T> Handler
        {
            add
            {
                // Removing first means adding the same delegate twice still subscribes it only
                // once.
                valueChange -= value;
                valueChange += value;
            }
            remove
            {
                valueChange -= value;
            }
        }

        private void internal_fireEvent(T args)
        {
            if (valueChange != null)
            {
                valueChange(sender, args);
            }
        }

        public void fireEvent(T args)
        {
            if (dispatcher.CheckAccess())
            {
                internal_fireEvent(args);
            }
            else
            {
                // Invoke blocks the caller until the handlers finish on the dispatcher thread.
                dispatcher.Invoke(new Action(() =>
                {
                    internal_fireEvent(args);
                }));
            }
        }

        public int HandlerCount
        {
            get
            {
                int count = 0;
                if (valueChange != null)
                {
                    // Counts the subscribed delegates; zero when none are registered.
                    count = valueChange.GetInvocationList().Length;
                }
                return count;
            }
        }



    }
}
