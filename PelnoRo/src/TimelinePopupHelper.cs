/*
 * Two routed-event argument types each pair a payload with a kind value, and pass the routed event
 * identifier to the RoutedEventArgs base so WPF can route them.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    public class TimelineTimeEventArgs : RoutedEventArgs
    {
        public double Time { get; private set; }

        public TimelineTimeKind Kind { get; private set; }

        public TimelineTimeEventArgs(RoutedEvent id, double time, TimelineTimeKind kind) : base(id)
        {
            Time = time;
            Kind = kind;
        }
    }

    public class TimelinePopupEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// Untyped, so handlers must cast it to the expected type.
        /// </summary>
        public object Object { get; private set; }

        public TimelinePopupKind Kind { get; private set; }

        public TimelinePopupEventArgs(RoutedEvent id, object obj, TimelinePopupKind kind) : base(id)
        {
            Object = obj;
            Kind = kind;
        }
    }
}
