using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace PelnoRo
{
    /// <summary>
    /// Volume slider, 0..100. ValueChanged fires on every change; DragCompleted once when the
    /// thumb is let go, and IsThumbDragging tells the two apart.
    /// </summary>
    public class Volume : Slider
    {
        public bool IsThumbDragging { get; private set; }

        public event DragCompletedEventHandler DragCompleted
        {
            add { AddHandler(Thumb.DragCompletedEvent, value); }
            remove { RemoveHandler(Thumb.DragCompletedEvent, value); }
        }

        public Volume()
        {
            Minimum = 0;
            Maximum = 100;
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            IsThumbDragging = true;
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            IsThumbDragging = false;
            base.OnThumbDragCompleted(e);
        }
    }
}
