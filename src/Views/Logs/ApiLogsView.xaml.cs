/*
 * Context-menu handlers of the API log list copy the clicked entry to the clipboard, either as
 * JSON or as its formatted message.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MediaIntegration.ViewModels.Logs;
using Newtonsoft.Json;

namespace MediaIntegration.Views.Logs
{
	public partial class ApiLogsView : UserControl
	{
		public ApiLogsView()
		{
			InitializeComponent();
		}

		private void CopyAsJsonMenuItem_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!(sender is MenuItem menu_item)) return;
			if (menu_item.DataContext == null) return;

			// The whole bound item is serialized with default Json.NET settings.
			Clipboard.SetText(JsonConvert.SerializeObject(menu_item.DataContext));
		}

		private void CopyMessageMenuItem_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			if (!(sender is MenuItem menu_item)) return;
			// Items that are not MemoryLoggerRepoItem are ignored.
			if (!(menu_item.DataContext is MemoryLoggerRepoItem repo_item)) return;
			Clipboard.SetText(repo_item.FormattedMessage);
		}
	}
}
