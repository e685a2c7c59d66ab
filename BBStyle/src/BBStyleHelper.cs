using System;
using System.Windows;

namespace BBStyle
{
    /// <summary>
    /// Loads the program's shared look into the application's resources.
    /// </summary>
    public static class BBStyleHelper
    {
        /// <summary>
        /// Merges the default templates of the BBCustomControls controls and the brushes, fonts and styles that the
        /// code looks up by key (BBStyle.xaml) into Application.Current.Resources. Call once, after the Application
        /// exists and before any window is shown.
        /// </summary>
        public static void Init()
        {
            var merged = Application.Current.Resources.MergedDictionaries;
            merged.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/BBCustomControls;component/Themes/Generic.xaml") });
            merged.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/BBStyle;component/src/BBStyle.xaml") });
        }
    }
}
