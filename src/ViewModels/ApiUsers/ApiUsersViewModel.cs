/*
 * Dialog view model that loads networks, users and API users from the repository and wraps each
 * API user in an ApiUserViewModel inside Items. On save it writes the changed items back. Loading
 * starts in the constructor on a thread-pool task. The results are stored in the three list
 * fields, and ModelToViewModel then runs on the dispatcher captured at construction, where it
 * fills Items, selects the first item and clears IsLoading. The add command builds a new item with
 * defaults. The delete command only marks the selected item; it does not remove it. SaveChanges
 * validates the live items, maps every item whose ModelState is not None, and blocks until the
 * repository save finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using D23API.Base;
using MediaIntegration.BL;
using MediaIntegration.BL.Models;
using MediaIntegration.BL.Models.Configs;
using MediaIntegration.Properties;
using MediaIntegration.Utils;
using CommonUtils.Collections;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;
using Logger = MediaIntegration.Utils.Logger;

namespace MediaIntegration.ViewModels.ApiUsers
{
    public class ApiUsersViewModel : BaseEditorDialogViewModel
    {
        #region Fields

        private readonly ModelRepository _modelRepository;
        /// <summary>
        /// Captured on the constructing thread so that LoadAsync, which continues off that thread,
        /// can marshal Items updates and message boxes back to it.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// Starts empty and is replaced as a whole by LoadAsync. If an item is added before loading
        /// ends, the FirstOrDefault defaults in AddItemClick yield 0 instead of failing.
        /// </summary>
        private List<Network> _networks;
        private List<User> _users;
        private List<ApiUser> _apiUsers;
        private ApiUserViewModel _selectedItem;
        private bool _isLoading;

        #endregion


        #region Properties

        /// <summary>
        /// Перечень элементов справочника.
        /// </summary>
        public TrulyObservableCollection<ApiUserViewModel> Items { get; }

        /// <summary>
        /// Выбранный элемент справочника.
        /// </summary>
        public ApiUserViewModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (Equals(value, _selectedItem)) return;
                _selectedItem = value;
                // Для удобства редактирования выбирается по умолчанию 1 элемент.
                if (_selectedItem != null)
                {
                    // The setter also preselects the first schedule of the new selection that is
                    // neither deleted nor detached, or null when there is none.
                    _selectedItem.SelectedApiUserSchedule = _selectedItem.ApiUserSchedules
                        .FirstOrDefault(x => x.NotDeletedNotDetached());
                }

                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public bool IsLoading
        {
            get => _isLoading;
            set
            {
                if (value == _isLoading) return;
                _isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }


        /// <summary>
        /// Команда добавления элемента в список.
        /// </summary>
        public ICommand AddItemClickCommand { get; }

        /// <summary>
        /// Команда удаления из списка.
        /// </summary>
        public ICommand DeleteItemClickCommand { get; }

        #endregion

        #region Construction & Initialization

        public ApiUsersViewModel(ModelRepository model_repository)
        {
            _modelRepository = model_repository;

            _dispatcher = Dispatcher.CurrentDispatcher;

            _networks = new List<Network>();
            _users = new List<User>();
            _apiUsers = new List<ApiUser>();

            Items = new TrulyObservableCollection<ApiUserViewModel>();
            // Чтобы лучше работал биндинг.
            Items.CollectionChanged += (s, a) =>
            {
                OnPropertyChanged(nameof(Items));
            };

            AddItemClickCommand = new RelayCommand(AddItemClick);
            // Delete can execute only while an item is selected.
            DeleteItemClickCommand = new RelayCommand(DeleteItemClick, () => SelectedItem != null);

            // Set before the load task starts. It is cleared either at the end of ModelToViewModel
            // or in the catch block of LoadAsync.
            IsLoading = true;
            // The constructor does not wait for the load. LoadAsync catches its own exceptions, so
            // the unobserved task does not carry errors.
            Task.Run(async () => await LoadAsync());
        }


        public sealed override string WindowTitle { get; set; }

        #endregion

        /// <summary>
        /// Returns false when validation fails or the save throws, and true only after the
        /// repository save has completed.
        /// </summary>
        public bool SaveChanges()
        {
            return ViewModelToModel();
        }

        #region Help

        protected override void ModelToViewModel()
        {
            try
            {
                // Every view model shares the same network and user lists. If mapping throws
                // partway through, the items added so far stay, the rest are skipped, and the
                // error is only logged.
                foreach (var d in _apiUsers)
                {
                    var vm = new ApiUserViewModel(_modelRepository, CurrentWindow, ParentWindow, _networks, _users);
                    ModelMapper.Map(d, vm);
                    Items.Add(vm);
                }
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog(
                    Resources.MessageErrorLoadData + ": " +
                    CommonUtils.Log.Helpers.ExceptionExpander.Expand(ex),
                    Solrovan.Sys.EVT_LOG_TYPE.Error);
            }

            // Runs after a failure as well, so loading always ends here. An empty Items gives a
            // null selection.
            SelectedItem = Items.FirstOrDefault();
            IsLoading = false;
        }

        protected override bool CheckViewModel()
        {
            // Deleted or detached items are left out, so their errors do not block saving. Each
            // failing item adds one line to the message.
            var errs = Items.Where(x => x.NotDeletedNotDetached())
                .Where(x => x.HasErrors)
                .Select(x => x.GetAllErrors).ToList();

            if (!errs.Any())
            {
                return true;
            }

            MessageBox.Show(
                Resources.InputDataErrorsDD + Environment.NewLine + string.Join(Environment.NewLine, errs),
                Resources.Error, MessageBoxButton.OK, MessageBoxImage.Warning);

            return false;
        }

        protected override bool ViewModelToModel()
        {
            if (!CheckViewModel()) return false;
            try
            {
                // Items still in state None are left out; only items with another state are mapped
                // and sent to the repository.
                var models = Items.Where(x => x.ModelState != ModelStateEnum.None)
                    .Select(ModelMapper.Map).ToList();

                // The save runs on the thread pool and the caller blocks on it, so any
                // continuation inside SaveDataAsync does not need the blocked UI thread. GetResult
                // rethrows the original exception, which the catch block logs.
                Task.Run(async () => await _modelRepository.SaveDataAsync(models)).GetAwaiter().GetResult();
                return true;
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog(Resources.MessageErrorSaveData + ": " +
                                   CommonUtils.Log.Helpers.ExceptionExpander.Expand(ex),
                    Solrovan.Sys.EVT_LOG_TYPE.Error);

                MessageBox.Show(Resources.MessageErrorSaveData, Resources.Error, MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return false;
            }
        }

        private async Task LoadAsync()
        {
            try
            {
                // With ConfigureAwait(false) the code after this await runs on a pool thread,
                // which is why the UI work below goes through the dispatcher. Item1, Item2 and
                // Item3 are the networks, users and API users.
                var data = await _modelRepository.LoadDataAsync().ConfigureAwait(false);
                _networks = data.Item1;
                _users = data.Item2;
                _apiUsers = data.Item3;

                // ModelToViewModel changes Items, which the UI is bound to, so it runs on the
                // dispatcher thread.
                await _dispatcher.InvokeAsync(ModelToViewModel);
            }
            catch (Exception ex)
            {
                // When loading fails, Items stays empty, the loading flag is cleared, and the
                // error is logged and shown on the dispatcher thread.
                IsLoading = false;
                await _dispatcher.InvokeAsync(() =>
                {
                    Logger.DoDbgLog(Resources.MessageErrorLoadData + ": " +
                                       CommonUtils.Log.Helpers.ExceptionExpander.Expand(ex),
                        Solrovan.Sys.EVT_LOG_TYPE.Error);
                    MessageBox.Show(Resources.MessageErrorLoadData, Resources.Error, MessageBoxButton.OK,
                        MessageBoxImage.Error);
                });
            }
        }

        #endregion

        #region UI commands

        /// <summary>
        /// Добавление элемента в список.
        /// </summary>
        private void AddItemClick()
        {
            // Defaults come from the first network and the first user, or 0 when those lists are
            // empty. The item also gets a freshly generated API key and a config mapped from an
            // empty ApiUserConfig.
            var item = new ApiUserViewModel(_modelRepository, CurrentWindow, ParentWindow, _networks, _users)
            {
                NetworkId = _networks.Select(n => n.Id).FirstOrDefault(),
                Covenantee = new Covenantee
                {
                    UserId = _users.Select(u=>u.Id).FirstOrDefault(),
                    ModelState = ModelStateEnum.New
                },
                Name = Resources.DefaultApiUserName,
                ApiKey = ApiKeyGenerator.Generate(),

                Config = ModelMapper.Map(new ApiUserConfig {})
            };
            // The type-dependent defaults are applied after the initializer has set the fields.
            // The item is then marked New so that saving includes it.
            item.ResetAllowedBlocksByApiUserType();
            item.ResetHistoryDaysLimitByApiUserType();
            item.SetModelState(ModelStateEnum.New, false);

            Items.Add(item);
            // Selecting the new item through the setter also preselects its first live schedule.
            SelectedItem = item;
            
        }

        /// <summary>
        /// Удаление элемента из списка.
        /// </summary>
        private void DeleteItemClick()
        {
            if (MessageBox.Show(Resources.MessageDeleteApiUser, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning) !=
                MessageBoxResult.Yes)
                return;

            // The item stays in Items and is only marked. The selection then moves to the first
            // remaining live item, or to null, which makes the delete command's condition false.
            SelectedItem.SetDeletedOrDetachedState();
            SelectedItem = Items?.FirstOrDefault(x => x.NotDeletedNotDetached());
        }

        #endregion
    }
}
