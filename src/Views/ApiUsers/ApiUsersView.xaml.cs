/*
 * Code-behind for the API user list; its collection view filter hides deleted and detached items
 * using the shared filter.
 */
using System.Windows.Controls;
using System.Windows.Data;
using MediaIntegration.Utils;

namespace MediaIntegration.Views.ApiUsers
{
	public partial class ApiUsersView : UserControl
	{
		public ApiUsersView()
		{
			InitializeComponent();
		}

		private void DataModelFilter(object sender, FilterEventArgs e)
		{
			FilterEvents.NotDeletedNotDetachedFilter(sender, e);
		}
	}
}
