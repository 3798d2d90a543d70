/*
 * Shows the plugin's dialogs through one shared dialog manager that maps each dialog view model
 * type to the view that displays it. Both ShowDialog overloads forward to the same instance; one
 * takes the owner as a window handle, the other as a WPF Window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using MediaIntegration.ViewModels.Dialogs;
using MediaIntegration.Views.Dialogs;
using WpfUtils.Windows.BaseViewModels;
using WpfUtils.Windows.BaseViews.Dialogs;

namespace MediaIntegration.ViewModels
{
	public static class MediaIntegrationDialogManager
	{
		public static bool? ShowDialog<T>(T dialog_view_model, nint parent_window, bool restore_window_position = true) where T : BaseWindowViewModel
		{
			return _instance.Value.ShowDialog(dialog_view_model, parent_window, restore_window_position);
		}

		public static bool? ShowDialog<T>(T dialog_view_model, Window parent_window, bool restore_window_position = true) where T : BaseWindowViewModel
		{
			return _instance.Value.ShowDialog(dialog_view_model, parent_window, restore_window_position);
		}

		/// <summary>
		/// Created on the first ShowDialog call and reused after that.
		/// </summary>
		private static readonly Lazy<DialogManager> _instance = new Lazy<DialogManager>(() => new DialogManager());

		private class DialogManager : BaseDialogManager
		{
			/// <summary>
			/// Each entry opens as a utility window with a fresh view from its factory; all three
			/// turn off position restore, and only the schedule editor is fixed-size.
			/// </summary>
			public override Dictionary<Type, DialogInfo> ViewInfoDictionary { get; } = new Dictionary<Type, DialogInfo>
			{
				{typeof(MainSettingsEditorDialogViewModel), new DialogInfo(DialogType.Utility, () => new MainSettingsEditorDialogView(), resizable: true, restore_window_position: false)},

				{typeof(ApiUserScheduleEditorDialogViewModel), new DialogInfo(DialogType.Utility, () => new ApiUserScheduleEditorView(), resizable: false, restore_window_position: false)},

				{typeof(SelectAllowedBlocksDialogViewModel), new DialogInfo(DialogType.Utility, () => new SelectAllowedBlocksDialogWindow(), resizable: true, restore_window_position: false)},
			};
		}
	}
}
