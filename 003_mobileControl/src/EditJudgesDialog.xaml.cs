/*
 * Shows a judges edit dialog whose view model comes from the DataContext set in its markup. When
 * the window is closing and the view model reports changed data, the user is asked to confirm, and
 * answering No keeps the window open.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using mobileControl.ViewModels;


namespace mobileControl
{
	/// <summary>
	/// Interaction logic for EditJudgesDialog.xaml
	/// </summary>
	public partial class EditJudgesDialog : Window
	{
		private EditOfficalsViewModel viewModel;
		public EditJudgesDialog()
		{
			InitializeComponent();
			
			// Read after InitializeComponent, because the markup sets the DataContext.
			viewModel = (EditOfficalsViewModel)this.DataContext;
		}

		private void EditJudgesDialog_OnClosing(object sender, CancelEventArgs e)
		{
			if (viewModel.DataChanged)
			{
				var result = MessageBox.Show("Data has changed, close anyway?", "Data Changed",
				             MessageBoxButton.YesNo, MessageBoxImage.Question);

				if (result == MessageBoxResult.No)
					e.Cancel = true;
			}
			
			
		}
	}
}
