/*
 * Code-behind for the integration API settings grid; it only loads its markup.
 */
using System.Windows.Controls;

namespace MediaIntegration.Views.Configs
{
	public partial class IntegrationApiConfigView : Grid
	{
		public IntegrationApiConfigView()
		{
			InitializeComponent();
		}
	}
}
