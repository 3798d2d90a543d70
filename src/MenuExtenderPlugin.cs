/*
 * Registers one main-menu action with the host that opens the main settings dialog. The host calls
 * SetSite first, which stores the site and fetches the main settings node. GetActionsFor then
 * builds the action once, and invoking the action shows the dialog over the host's main window.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Solrovan;
using Solrovan.Actions;
using Solrovan.Helpers;
using Solrovan.Plugins;
using MediaIntegration.ViewModels;
using MediaIntegration.ViewModels.Dialogs;

namespace MediaIntegration
{
	[Extender("MainMenu")]
	[LocalizedDisplayName("ComponentTitle", typeof(Properties.Resources))]
	[LocalizedDescription("ComponentDescription", typeof(Properties.Resources))]
	public class MenuExtenderPlugin : IBasePlugin, IActionExtender
	{
		private IPluginSite _pluginSite;
		private IValueContainer _mainPluginSettingsContainer;
		internal const string MEDIA_INTEGRATION_PROP = "MediaIntegration";

		public IEnumerable<IAction> GetActionsFor(object any_object)
		{
			// Only the "Extenders" request gets the action; other strings and null get null.
			if ((string) any_object != "Extenders") return null;

			// Built once and cached, so every later request returns the same array.
			if (_actionsFor != null) return _actionsFor;
			IAction action = new D3API.Common.Action.DelegateAction(MenuActionHandler, MEDIA_INTEGRATION_PROP, Properties.Resources.ComponentTitle, Properties.Resources.ComponentDescription);
			_actionsFor = new[] { action };
			return _actionsFor;
		}
		private IEnumerable<IAction> _actionsFor;

		private void MenuActionHandler(IAction action, object target, object arguments)
		{
			using var current_process = Process.GetCurrentProcess();
			nint parent_window_handle = current_process.MainWindowHandle;
			MediaIntegrationDialogManager.ShowDialog(new MainSettingsEditorDialogViewModel(_mainPluginSettingsContainer), parent_window_handle);
		}

		public void SetSite(IPluginSite environment)
		{
			_pluginSite = environment;
			// The menu handler passes this node to the dialog, so SetSite must run before the
			// action fires.
			_mainPluginSettingsContainer = ((IPluginSitePersist)environment).GetSettingsNode(SettingsScope.Main);
		}

		public void Shutdown()
		{
			_pluginSite = null;
		}
	}
}
