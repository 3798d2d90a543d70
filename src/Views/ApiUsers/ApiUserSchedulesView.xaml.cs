/*
 * Code-behind for the API user schedule list: it filters deleted or detached rows out of the view
 * and opens the schedule editor on double-click.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MediaIntegration.Utils;
using MediaIntegration.ViewModels.ApiUsers;

namespace MediaIntegration.Views.ApiUsers
{
	public partial class ApiUserSchedulesView : UserControl
	{
		public ApiUserSchedulesView()
		{
			InitializeComponent();
		}
		private void DataModelFilter(object sender, FilterEventArgs e)
		{
			FilterEvents.NotDeletedNotDetachedFilter(sender, e);
		}
		private void SourceDataGridCell_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ApiUserViewModel api_user_view_model = DataContext as ApiUserViewModel;
			if (api_user_view_model == null) return;

			// Does nothing when the DataContext is not an ApiUserViewModel or the edit command
			// cannot run.
			if (api_user_view_model.EditScheduleClickCommand.CanExecute(null))
			{
				api_user_view_model.EditScheduleClickCommand.Execute(null);
			}
		}
	}
}
