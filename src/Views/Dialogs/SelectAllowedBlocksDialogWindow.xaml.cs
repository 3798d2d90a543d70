/*
 * Code-behind of the dialog for picking allowed blocks: builds its window from XAML, with no owner
 * passed.
 */
using WpfUtils.Windows.BaseViews;

namespace MediaIntegration.Views.Dialogs
{
	public partial class SelectAllowedBlocksDialogWindow : BaseView
	{
		public SelectAllowedBlocksDialogWindow() : base(null)
		{
			InitializeComponent();
		}
	}
}
