/*
 * Code-behind for the API user view; it only loads its markup.
 */
using System.Windows.Controls;

namespace MediaIntegration.Views.ApiUsers
{
	public partial class ApiUserView : UserControl
	{
		public ApiUserView()
		{
			InitializeComponent();
		}
	}
}
