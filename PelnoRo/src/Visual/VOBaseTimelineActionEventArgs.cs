/*
 * Routed event arguments carrying a timeline action kind and a Result flag that only this class
 * can set.
 */
using System.Windows;

namespace PelnoRo.Visual
{
    public class VOBaseTimelineActionEventArgs : RoutedEventArgs
    {
        public VOBaseTimelineActionKind Kind { get; private set; }
        public bool Result { get; private set; }

        public VOBaseTimelineActionEventArgs(RoutedEvent id, VOBaseTimelineActionKind kind)
            : base(id)
        {
            Kind = kind;
        }
    }
}
