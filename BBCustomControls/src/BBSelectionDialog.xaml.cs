/*
 * Builds a borderless, non-resizable selection window whose template panel is filled, when the
 * template is applied, with optional text and one button per option item. The static Show and
 * Create helpers wrap the text, caption and items into a BBSelectionDialogOptions, set Title and
 * Topmost, and attach the options, which OnApplyTemplate dereferences. Each button's Tag holds its
 * zero-based item index, and a click copies it into Selection and closes the window. The static
 * Show therefore returns that index, or -1 when the window closes without a click. The hiding Show
 * and ShowDialog pick an owner before the base call.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Syncfusion.Windows.Shared;

namespace BBCustomControls
{
	public class BBSelectionDialog : ChromelessWindow
	{
		#region Properties
		internal BBSelectionDialogOptions Options
		{
			get;
			set;
		}

		internal int Selection
		{
			get;
			set;
		}
		#endregion Properties

		#region Constructor

		public BBSelectionDialog()
			: base()
		{
			this.AllowsTransparency = true;

			// -1 marks no choice, and it stays -1 when the window is closed by Esc or by any means
			// other than a button.
			this.Selection = -1;

			this.ResizeMode = ResizeMode.NoResize;
			this.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;

			this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			this.PreviewKeyDown += new System.Windows.Input.KeyEventHandler(BBSelectionDialog_PreviewKeyDown);

		}

		private void BBSelectionDialog_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// The window is closed when the [Esc] key is pressed
			if (e.Key == Key.Escape)
			{
				Close();
			}
		}

		#endregion Constructor

		#region Overridden methods

		protected override void OnClosing(CancelEventArgs e)
		{

			base.OnClosing(e);


		}

		#endregion Overridden methods

		#region Methods

		public override void OnApplyTemplate()
		{

			// Create turns Topmost on for either BringToFront or Topmost; here it is turned off
			// again unless Options.Topmost is set, so BringToFront alone keeps the window topmost
			// only until the template is applied.
			if (!this.Options.Topmost)
			{
				this.Topmost = false;
			}

			// The template must provide a StackPanel named pnlMain; the text block and the button
			// panel are appended to it in that order.
			StackPanel pnlMain = this.Template.FindName("pnlMain", this) as StackPanel;

			if (!String.IsNullOrEmpty(this.Options.Text))
			{
				TextBlock block = new TextBlock();
				block.Text = this.Options.Text;
				block.Margin = new Thickness(0, 0, 0, 8);

				pnlMain.Children.Add(block);
			}

			StackPanel panel = new StackPanel();
			panel.Orientation = this.Options.Orientation;

			pnlMain.Children.Add(panel);

			int idx = 0;
			System.Windows.Controls.Button firstButton = null;

			foreach (BBSelectionDialogItem item in this.Options.Items)
			{

				System.Windows.Controls.Button button = new System.Windows.Controls.Button();
				// A key missing from the application resources gives a null Style, and the button
				// keeps its default look.
				button.Style = Application.Current.Resources[item.Style] as Style;
				button.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
				button.Margin = new Thickness(0);

				// Spacing of 8 goes before every button except the first, along the panel's
				// orientation: a vertical panel gets top margins and a horizontal panel gets left
				// margins.
				if (idx > 0)
				{
					if (this.Options.Orientation == Orientation.Vertical)
					{
						button.Margin = new System.Windows.Thickness(0, 8, 0, 0);
					}
					else
					{
						button.Margin = new System.Windows.Thickness(8, 0, 0, 0);
					}
				}
				// Tag stores the item's position, so the third item gets 2, which Selection_Click
				// then reports as the choice.
				button.Tag = idx;
				button.Click += new System.Windows.RoutedEventHandler(this.Selection_Click);

				if (idx == 0)
				{
					firstButton = button;
				}

				StackPanel sp = new StackPanel();
				sp.Orientation = System.Windows.Controls.Orientation.Horizontal;

				if (!String.IsNullOrEmpty(item.ImageSource))
				{
					System.Windows.Controls.Image image = new System.Windows.Controls.Image();

					// NaN sizes are skipped, so the image keeps automatic sizing in that
					// dimension.
					if (!double.IsNaN(item.ImageWidth))
					{
						image.Width = item.ImageWidth;
					}

					if (!double.IsNaN(item.ImageHeight))
					{
						image.Height = item.ImageHeight;
					}

					image.Margin = new System.Windows.Thickness(0, 0, 8, 0);

					string strSource = item.ImageSource;

					// Don't worry if pack is not specified,
					// just provide it since it is needed
					// by the system
					if (!strSource.StartsWith("pack://"))
					{
						strSource = "pack://application:,,," + strSource;
					}

					image.Source = new BitmapImage(new Uri(strSource));
					sp.Children.Add(image);

				}

				System.Windows.Controls.TextBlock textBlock = new System.Windows.Controls.TextBlock();
				textBlock.Text = item.Text;
				textBlock.Margin = new Thickness(0);
				sp.Children.Add(textBlock);

				button.Content = sp;

				panel.Children.Add(button);

				idx++;
			}

			// An empty item list leaves firstButton null, so no button takes focus.
			if (firstButton != null)
			{
				firstButton.Focus();
			}

			base.OnApplyTemplate();
		}

		void Selection_Click(object sender, RoutedEventArgs e)
		{
			// OnApplyTemplate set Tag to an int, so the unboxing cast holds for these buttons.
			this.Selection = (int)(sender as Button).Tag;
			// Setting DialogResult closes the window. It is only valid for a window opened with
			// ShowDialog.
			// A window opened with Show is closed directly instead.
			try
			{
				this.DialogResult = true;
			}
			catch (InvalidOperationException)
			{
				Close();
			}
		}

		private void CheckOwner()
		{

			// An explicit Options.Owner wins; otherwise the main window becomes the owner, unless
			// this dialog is the main window itself.
			this.Owner = this.Options.Owner;

			if (this.Owner == null)
			{
				if (this != Application.Current.MainWindow)
				{
					this.Owner = Application.Current.MainWindow;
				}
			}

			// With an owner, the CenterScreen location set in the constructor changes to
			// CenterOwner, while a Manual location set by the caller is kept.
			if ((this.Owner != null) && (this.WindowStartupLocation != System.Windows.WindowStartupLocation.Manual))
			{
				this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
			}

			if ((this.Owner != null) && this.Owner.ShowInTaskbar)
			{
				this.ShowInTaskbar = false;
			}

		}

		/// <summary>
		/// Declared with new, so CheckOwner runs only when the call goes through a
		/// BBSelectionDialog reference; a call through a Window reference shows the window without
		/// choosing an owner.
		/// </summary>
		public new void Show()
		{
			CheckOwner();
			base.Show();
		}

		public new bool? ShowDialog()
		{
			CheckOwner();
			return base.ShowDialog();
		}
		#endregion Methods

		#region Static Methods

		/// <summary>
		/// A null Items array adds nothing; otherwise items are appended in the given order, and
		/// that order becomes their index.
		/// </summary>
		private static BBSelectionDialogOptions CreateOptions(string Text, string Caption, params BBSelectionDialogItem[] Items)
		{

			BBSelectionDialogOptions options = new BBSelectionDialogOptions();
			options.Text = Text;
			options.Caption = Caption;

			if (Items != null)
			{
				foreach (BBSelectionDialogItem item in Items)
				{
					options.Items.Add(item);
				}
			}

			return options;

		}

		public static int Show(string Text, string Caption, params BBSelectionDialogItem[] Items)
		{
			return Show(CreateOptions(Text, Caption, Items));
		}

		/// <summary>
		/// Blocks until the window closes, then returns the clicked item's index or -1.
		/// </summary>
		public static int Show(BBSelectionDialogOptions Options)
		{

			BBSelectionDialog dlg = Create(Options);

			// Wait for dialog to be dismissed
			dlg.ShowDialog();

			// Return selection
			return dlg.Selection;

		}

		public static BBSelectionDialog Create(string Text, string Caption, params BBSelectionDialogItem[] Items)
		{
			return Create(CreateOptions(Text, Caption, Items));
		}

		/// <summary>
		/// Options is only stored here and the buttons are built later in OnApplyTemplate, so
		/// changes to its Items or Text before showing still appear, while Caption and Topmost have
		/// already been copied.
		/// </summary>
		public static BBSelectionDialog Create(BBSelectionDialogOptions Options)
		{

			BBSelectionDialog dlg = new BBSelectionDialog();

			dlg.Title = Options.Caption;
			dlg.Topmost = (Options.BringToFront) || (Options.Topmost);
			dlg.Options = Options;

			return dlg;

		}
		#endregion Static Methods
	}
}
