/*
 * Code-behind for the API user settings grid; it only loads its markup.
 */
using System.Windows.Controls;

namespace MediaIntegration.Views.Configs
{
	public partial class ApiUserConfigView : Grid
	{
		public ApiUserConfigView()
		{
			InitializeComponent();
		}
	}
}
