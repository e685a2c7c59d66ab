/*
 * Routed event arguments that carry the VOBaseControlActionKind of a control action, set together
 * with the event id.
 */
using System.Windows;

namespace PelnoRo.Visual
{
    public class VOBaseControlActionEventArgs : RoutedEventArgs
    {
        public VOBaseControlActionKind Kind { get; private set; }
        public bool Result { get; private set; }

        public VOBaseControlActionEventArgs(RoutedEvent id, VOBaseControlActionKind kind) : base(id)
        {
            Kind = kind;
        }
    }
}
