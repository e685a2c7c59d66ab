// Stand-in for Syncfusion.Windows.Shared.ChromelessWindow (commercial Syncfusion.Shared.Wpf): a Window whose template
// (Themes/Generic.xaml) puts a title bar, drawn from TitleBarTemplate, above the content. Dragging the title bar moves
// the window.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Syncfusion.Windows.Shared
{
    /// <summary>
    /// Window with a title bar part (PART_TitleBar) that takes its look from TitleBarTemplate.
    /// </summary>
    public class ChromelessWindow : Window
    {
        public static readonly DependencyProperty TitleBarTemplateProperty =
            DependencyProperty.Register("TitleBarTemplate", typeof(ControlTemplate), typeof(ChromelessWindow));

        static ChromelessWindow()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ChromelessWindow), new FrameworkPropertyMetadata(typeof(ChromelessWindow)));
            // A transparent chromeless window has no system border, so WindowStyle follows AllowsTransparency.
            AllowsTransparencyProperty.OverrideMetadata(typeof(ChromelessWindow), new FrameworkPropertyMetadata(false, (d, e) =>
            {
                if ((bool)e.NewValue)
                    ((Window)d).WindowStyle = WindowStyle.None;
            }));
        }

        /// <summary>
        /// Template of the title bar; its named parts are found with TitleBarTemplate.FindName(name, TitleBar).
        /// </summary>
        public ControlTemplate TitleBarTemplate
        {
            get { return (ControlTemplate)GetValue(TitleBarTemplateProperty); }
            set { SetValue(TitleBarTemplateProperty, value); }
        }

        /// <summary>
        /// The title bar element of the current template (the templated parent of TitleBarTemplate), or null.
        /// </summary>
        public Control TitleBar { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (TitleBar != null)
                TitleBar.MouseLeftButtonDown -= TitleBar_MouseLeftButtonDown;
            TitleBar = GetTemplateChild("PART_TitleBar") as Control;
            if (TitleBar != null)
                TitleBar.MouseLeftButtonDown += TitleBar_MouseLeftButtonDown;
        }

        private void TitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
