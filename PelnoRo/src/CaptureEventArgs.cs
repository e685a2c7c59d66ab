using System.Windows;

namespace PelnoRo
{
    /// <summary>
    /// Carries a recording action (rename, delete, share, edit, ...) from the list, the player or
    /// the editor to the host.
    /// </summary>
    public class CaptureEventArgs : RoutedEventArgs
    {
        public CaptureEventKind Kind { get; private set; }
        public BBRecording Item { get; private set; }
        public object Data { get; set; }
        /// <summary>
        /// Starts true, so an action no handler refuses counts as accepted.
        /// </summary>
        public bool Result { get; set; }

        public CaptureEventArgs(RoutedEvent id, BBRecording item, CaptureEventKind kind, object data = null)
            : base(id)
        {
            this.Item = item;
            this.Kind = kind;
            this.Data = data;
            this.Result = true;
        }
    }
}
