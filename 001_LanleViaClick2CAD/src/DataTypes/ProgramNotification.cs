/*
 * Messenger notification that carries content of type T and may carry a callback. The callback
 * takes an ActionResult, so the receiver can report how the notification was handled. Each shorter
 * constructor fills the sender, target or notification text with null and chains to the full
 * constructor.
 */
using System;
using GalaSoft.MvvmLight.Messaging;

namespace LanleVia.Click2CAD.DataTypes
{
    public class ProgramNotification<T> : NotificationMessage<T>
    {
        private readonly Action<ActionResult> callback;

        public ProgramNotification(T content, Action<ActionResult> callback = null) : this(null, content, null, callback)
        {
        }

        public ProgramNotification(T content, string notification, Action<ActionResult> callback = null) : this(
            null, content, notification, callback)
        {
        }

        public ProgramNotification(object sender, T content, string notification, Action<ActionResult> callback = null) :
            this(sender, null, content, notification, callback)
        {
        }

        public ProgramNotification(object sender, object target, T content, string notification,
            Action<ActionResult> callback = null) : base(sender, target, content, notification) =>
            this.callback = callback;

        /// <summary>
        /// DynamicInvoke calls the callback through reflection, so an exception thrown inside the
        /// callback reaches the caller wrapped in a TargetInvocationException.
        /// </summary>
        public void Execute(ActionResult parameter) => callback.DynamicInvoke(parameter);
    }
}
