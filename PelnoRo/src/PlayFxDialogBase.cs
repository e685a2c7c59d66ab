/*
 * Base for popup dialogs that report outcomes through one bubbling routed Action event. Showing a
 * dialog raises Show and positions it once per showing. Hiding it raises Cancel, unless OnAction
 * does the hiding, in which case OnAction raises its own kind instead. The processAction and
 * marginsUpdated flags carry this state between the visibility callback and the methods.
 */
using System.Windows;
using System.Windows.Controls;

namespace PelnoRo
{
    /// <summary>
    /// Carries the outcome kind plus two optional payload objects used by custom form events.
    /// </summary>
    public class PlayFxDialogEventArgs : RoutedEventArgs
    {
        public PlayFxDialogEventKind Kind { get; private set; }
        public object CustomFormEvent { get; private set; }
        public object CustomFormData { get; private set; }

        public PlayFxDialogEventArgs(RoutedEvent id, PlayFxDialogEventKind kind, object customFormEvent = null, object customFormData = null) : base(id)
        {
            Kind = kind;
            CustomFormEvent = customFormEvent;
            CustomFormData = customFormData;
        }
    }

    public class PlayFxDialogBase : UserControl
    {
        public delegate void PlayFxDialogEventHandler(object sender, PlayFxDialogEventArgs e);

        public static readonly RoutedEvent ActionEvent;

        public event PlayFxDialogEventHandler Action
        {
            add { AddHandler(ActionEvent, value); }
            remove { RemoveHandler(ActionEvent, value); }
        }

        protected void RaiseSideDialogEvent(PlayFxDialogEventKind kind, object customFormEvent = null, object customFormData = null)
        {
            var ev = new PlayFxDialogEventArgs(ActionEvent, kind, customFormEvent, customFormData);
            RaiseEvent(ev);
        }

        static PlayFxDialogBase()
        {
            ActionEvent = EventManager.RegisterRoutedEvent("Action", RoutingStrategy.Bubble, typeof(PlayFxDialogEventHandler), typeof(PlayFxDialogBase));

            // Dialogs start Collapsed; the callback fires only on a real change, so setting
            // Collapsed on a hidden dialog raises nothing.
            VisibilityProperty.OverrideMetadata(typeof(PlayFxDialogBase), new FrameworkPropertyMetadata(Visibility.Collapsed, VisibilityChanged));
        }

        public double lastWidth { get; protected set; }
        public double lastHeight { get; protected set; }

        private static void VisibilityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cnt = d as PlayFxDialogBase;

            if (!cnt.processAction)
                if ((Visibility)e.NewValue == Visibility.Visible)
                {
                    cnt.RaiseSideDialogEvent(PlayFxDialogEventKind.Show);
                    if (!cnt.marginsUpdated)
                        cnt.UpdateMargins();
                }
                else
                    cnt.RaiseSideDialogEvent(PlayFxDialogEventKind.Cancel);

            // Reset on every hide, so the next show repositions the dialog.
            if ((Visibility)e.NewValue != Visibility.Visible)
                cnt.marginsUpdated = false;
        }

        private bool marginsUpdated;
        private bool processAction;

        public virtual void UpdateMargins(PlayFxDialogBase AlignOverControl = null, bool CenterOnSelection = false)
        {
            // Overrides call this first, which marks the dialog as positioned for the current
            // showing.
            marginsUpdated = true;
        }

        protected void OnAction(PlayFxDialogEventKind kind)
        {
            // Set before collapsing so the visibility callback skips its Cancel event; the
            // caller's kind is raised afterwards instead.
            processAction = true;
            Visibility = Visibility.Collapsed;
            RaiseSideDialogEvent(kind);
            processAction = false;
        }
    }
}
