/*
 * Code-behind of the API user schedule editor dialog: builds its window from XAML, with no owner
 * passed.
 */
using WpfUtils.Windows.BaseViews;

namespace MediaIntegration.Views.Dialogs
{
	public partial class ApiUserScheduleEditorView : BaseView
	{
		public ApiUserScheduleEditorView() : base(null)
		{
			InitializeComponent();
		}
	}
}
