/*
 * Composes the main settings dialog from two child view models. One handles API users and is built
 * over a model repository on the system database connection string; the other handles API logs and
 * is built over the plugin settings container. Only the users part takes part in saving, and the
 * dialog's window is handed down to it whenever the window is set.
 */
using System.Windows;
using CommonUtils;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using Solrovan;
using MediaIntegration.BL;
using MediaIntegration.ViewModels.ApiUsers;
using MediaIntegration.ViewModels.Dialogs;
using MediaIntegration.ViewModels.Logs;
using MediaIntegration;
using MediaIntegration.Utils;

namespace MediaIntegration.ViewModels.Dialogs
{
    public sealed class MainSettingsEditorDialogViewModel : BaseEditorDialogViewModel
    {
        private Window _currentWindow;

        public ApiUsersViewModel ApiUsersViewModel { get; }
        public ApiLogsViewModel ApiLogsViewModel { get; }

        public override string WindowTitle { get; set; } = MediaIntegration.Properties.Resources.ComponentTitle;

        public MainSettingsEditorDialogViewModel(IValueContainer main_plugin_settings_container)
        {
            var model_repository = new ModelRepository(Solrovan.SolrovanEnvironment.MdbEngineImpl.GetDbConnectionString(Solrovan.Sys.DB_STR_TYPE.SYS));

            ApiUsersViewModel = new ApiUsersViewModel(model_repository);
            ApiLogsViewModel = new ApiLogsViewModel(main_plugin_settings_container);
        }

        /// <summary>
        /// Forwards the window to ApiUsersViewModel only; ApiLogsViewModel never receives it.
        /// </summary>
        public override Window CurrentWindow
        {
            get { return _currentWindow; }
            set
            {
                _currentWindow = value;
                ApiUsersViewModel.CurrentWindow = _currentWindow;
            }
        }

        protected override void ModelToViewModel()
        {
        }

        protected override bool CheckViewModel()
        {
            return true;
        }

        /// <summary>
        /// The users view model's save result becomes this step's result, so a false from
        /// SaveChanges is what the base class receives.
        /// </summary>
        protected override bool ViewModelToModel()
        {
            return ApiUsersViewModel.SaveChanges();
        }
    }
}
