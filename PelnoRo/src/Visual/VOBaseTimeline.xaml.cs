/*
 * A WPF user control for one item on a timeline, backed by either a visual object or a sound
 * object. Its dependency properties carry selection, editability, icon, header text and header
 * image, so the control template can bind to them and trigger on them. Position, Duration and
 * Object read the VisualObject first, then the SoundObject, and give 0 or null when neither is
 * set. OnApplyTemplate finds the named buttons in the template and turns their clicks into one
 * bubbling Action routed event that carries a kind. UpdateState switches the play and pause
 * buttons, but it has no effect until the template has been applied and those buttons exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PrideVex;
using PelnoRo.Sound;

namespace PelnoRo.Visual
{
    public class VOBaseTimeline : UserControl
    {
        /// <summary>
        /// When this is set it takes precedence over SoundObject in Position, Duration and Object.
        /// </summary>
        public VisualObject VisualObject;
        public SoundObject SoundObject;

        /// <summary>
        /// These are assigned in OnApplyTemplate. Each one stays null if the template has no
        /// element of that name or the element is not a Button, and null buttons are skipped
        /// everywhere.
        /// </summary>
        private Button btnVideoPlay;
        private Button btnVideoPause;
        private Button btnClone;
        private Button btnRemove;

        public VOBaseTimeline()
        {
        }

        /// <summary>
        /// Defaults to false and is registered as a dependency property, so template triggers and
        /// bindings see every change.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty =
          DependencyProperty.Register("IsSelected", typeof(bool), typeof(VOBaseTimeline), new PropertyMetadata(false));
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public static readonly DependencyProperty IsEditableProperty =
          DependencyProperty.Register("IsEditable", typeof(bool), typeof(VOBaseTimeline), new PropertyMetadata(false));
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the default is the enum's default value.
        /// </summary>
        public static readonly DependencyProperty IconKindProperty =
          DependencyProperty.Register("IconKind", typeof(VOBaseTimelineIconKind), typeof(VOBaseTimeline));
        public VOBaseTimelineIconKind IconKind
        {
            get { return (VOBaseTimelineIconKind)GetValue(IconKindProperty); }
            set { SetValue(IconKindProperty, value); }
        }

        public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register("Header", typeof(string), typeof(VOBaseTimeline));
        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty HeaderImageProperty =
        DependencyProperty.Register("HeaderImage", typeof(ImageSource), typeof(VOBaseTimeline));
        /// <summary>
        /// The converter lets XAML set the image from a string such as a URI or a file path.
        /// </summary>
        [System.ComponentModel.TypeConverterAttribute(typeof(ImageSourceConverter))]
        public ImageSource HeaderImage
        {
            get { return (ImageSource)GetValue(HeaderImageProperty); }
            set { SetValue(HeaderImageProperty, value); }
        }

        public static readonly DependencyProperty HeaderImageTransformProperty =
        DependencyProperty.Register("HeaderImageTransform", typeof(Transform), typeof(VOBaseTimeline));
        [System.ComponentModel.TypeConverterAttribute(typeof(TransformConverter))]
        public Transform HeaderImageTransform
        {
            get { return (Transform)GetValue(HeaderImageTransformProperty); }
            set { SetValue(HeaderImageTransformProperty, value); }
        }

        public static readonly DependencyProperty IsSoundObjectProperty =
          DependencyProperty.Register("IsSoundObject", typeof(bool), typeof(VOBaseTimeline), new PropertyMetadata(false));
        public bool IsSoundObject
        {
            get { return (bool)GetValue(IsSoundObjectProperty); }
            set { SetValue(IsSoundObjectProperty, value); }
        }

        #region Action

        public delegate void VOBaseTimelineActionEventHandler(object sender, VOBaseTimelineActionEventArgs e);
        /// <summary>
        /// Because the event bubbles, a parent container can handle Action for every timeline item
        /// with a single handler and tell the requests apart by the kind in the arguments.
        /// </summary>
        public static readonly RoutedEvent VOBaseTimelineActionEvent = EventManager.RegisterRoutedEvent("Action", RoutingStrategy.Bubble, typeof(VOBaseTimelineActionEventHandler), typeof(VOBaseTimeline));
        public event VOBaseTimelineActionEventHandler Action
        {
            add { AddHandler(VOBaseTimelineActionEvent, value); }
            remove { RemoveHandler(VOBaseTimelineActionEvent, value); }
        }
        /// <summary>
        /// Raises the event from this control, so the event source identifies which timeline item
        /// was clicked.
        /// </summary>
        void RaiseActionEvent(VOBaseTimelineActionKind kind)
        {
            var args = new VOBaseTimelineActionEventArgs(VOBaseTimelineActionEvent, kind);
            RaiseEvent(args);
        }

        #endregion

        /// <summary>
        /// Offset time in seconds from begin of media
        /// </summary>
        public double Position
        {
            // For example, with both objects set this returns VisualObject.Position, and with
            // neither set it returns 0.
            get
            {
                if (VisualObject != null)
                    return VisualObject.Position;

                if (SoundObject != null)
                    return SoundObject.Position;

                return 0;
            }
        }

        /// <summary>
        /// Duration in seconds
        /// </summary>
        public double Duration
        {
            get
            {
                if (VisualObject != null)
                    return VisualObject.Duration;

                if (SoundObject != null)
                    return SoundObject.Duration;
                
                return 0;
            }
        }

        /// <summary>
        /// Returns null when both objects are null.
        /// </summary>
        public object Object
        {
            get
            {
                if (VisualObject != null)
                    return VisualObject;

                return SoundObject;
            }
        }

        #region Overrides

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // FindName searches the template's name scope for this control, and the cast gives
            // null instead of throwing when the part is missing or is another element type.
            btnVideoPlay = Template.FindName("btnVideoPlay", this) as Button;
            if (btnVideoPlay != null)
            {
                btnVideoPlay.Click += (s, e) =>
                {
                    RaiseActionEvent(VOBaseTimelineActionKind.Play);
                };
            }

            btnVideoPause = Template.FindName("btnVideoPause", this) as Button;
            if (btnVideoPause != null)
            {
                // The pause button reports Stop as its action kind.
                btnVideoPause.Click += (s, e) =>
                {
                    RaiseActionEvent(VOBaseTimelineActionKind.Stop);
                };
            }

            btnClone = Template.FindName("btnClone", this) as Button;
            if (btnClone != null)
            {
                // The tooltip text comes from the localized resources and is assigned here in
                // code, not in the template.
                btnClone.ToolTip = Properties.Resources.Clone;
                btnClone.Click += (s, e) =>
                {
                    RaiseActionEvent(VOBaseTimelineActionKind.Clone);
                };
            }

            btnRemove = Template.FindName("btnRemove", this) as Button;
            if (btnRemove != null)
            {
                btnRemove.ToolTip = Properties.Resources.Remove;
                btnRemove.Click += (s, e) =>
                {
                    RaiseActionEvent(VOBaseTimelineActionKind.Remove);
                };
            }
        }

        #endregion

        /// <summary>
        /// Keeps exactly one of the two buttons visible. For example, UpdateState(true) collapses
        /// play and shows pause, and UpdateState(false) does the reverse.
        /// </summary>
        public void UpdateState(bool isPlaying)
        {
            if (btnVideoPlay != null)
                btnVideoPlay.Visibility = isPlaying ? Visibility.Collapsed : Visibility.Visible;

            if (btnVideoPause != null)
                btnVideoPause.Visibility = isPlaying ? Visibility.Visible : Visibility.Collapsed;
        }

    }

    /// <summary>
    /// A plain data record that ties an object id to a frame number and a time value.
    /// </summary>
    public class VOMarker
    {
        public uint ObjectId;
        public long Frame;
        public double Time;
    }
}
