/*
 * Code-behind for the main settings dialog, set so that pressing Enter does not fire OK.
 */
using WpfUtils.Windows.BaseViews;

namespace MediaIntegration.Views.Dialogs
{
	public partial class MainSettingsEditorDialogView : BaseView
	{
		public MainSettingsEditorDialogView() : base(null)
		{
			InitializeComponent();

			CanFireOkCommandOnEnterKey = false;
		}
	}
}
