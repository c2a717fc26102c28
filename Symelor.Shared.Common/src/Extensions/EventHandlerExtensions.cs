namespace Symelor.Shared.Common.Extensions
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    public static class EventHandlerExtensions
    {
        /// <summary>
        /// Raises the event when it has subscribers.
        /// </summary>
        public static void Notify<T>(this EventHandler<T> handler, object sender, T e)
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for propertyName when it has subscribers.
        /// </summary>
        public static void Notify(this PropertyChangedEventHandler handler, object sender, string propertyName)
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Sets field to value and raises PropertyChanged, only when the value differs. Returns
        /// whether it changed.
        /// </summary>
        public static bool ChangeAndNotify<T>(this PropertyChangedEventHandler handler, ref T field, T value, object sender, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            handler.Notify(sender, propertyName);
            return true;
        }
    }
}
