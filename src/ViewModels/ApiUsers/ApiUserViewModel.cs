/*
 * Edits a single API user in a WPF window. It holds the user's name, network, type, key, config,
 * schedules, play blocks and media categories, and checks them with the nested validator passed to
 * the base constructor. Each property setter raises change and error notifications and marks the
 * model Modified; changing the network or type also clears or resets dependent data. Commands open
 * dialogs and apply the results as New, Modified or deleted/detached entries in the collections,
 * not by removing items, so each entry keeps its state.
 */
using D23API.Base;
using Dapper;
using Solrovan;
using FluentValidation;
using MediaIntegration.BL;
using MediaIntegration.BL.Models;
using MediaIntegration.BL.Models.Configs;
using MediaIntegration.Properties;
using MediaIntegration.Utils;
using MediaIntegration.ViewModels.Dialogs;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WpfUtils.Notifiers;
using CommonUtils.Collections;
using CommonUtils.Log.Helpers;
using Solrovan.Helpers;

namespace MediaIntegration.ViewModels.ApiUsers
{
    public sealed class ApiUserViewModel : BaseNotifyDataErrorInfoModel
    {
        /// <summary>
        /// FluentValidation rules for the whole view model; the covenantee and config rules
        /// delegate to their own validators.
        /// </summary>
        public sealed class ApiUserValidator : BaseDataErrorInfoNotifierValidator<ApiUserViewModel>
        {
            public ApiUserValidator()
            {
                RuleFor(x => x.Covenantee).SetValidator(new CovenanteeValidator());
                RuleFor(x => x.Config).SetValidator(new ApiUserConfigValidator());
                RuleFor(x => x.Name).NotEmpty().MaximumLength(128).WithName(Resources.Name);
                // Details is checked only when it is not null, so a null value passes while a
                // non-null one must stay within 1024 characters.
                When(x => x.Details != null, () =>
                {
                    RuleFor(x => x.Details).MaximumLength(1024).WithName(Resources.Details);
                });
                // NetworkId fails only when it is null, so the message asks the user to select a
                // network.
                RuleFor(x => x.NetworkId).NotNull().WithMessage(Resources.NextValueMustBeSelectedDD + " '" + Resources.Network + "'");
                // ApiUserType.None counts as "nothing selected"; every other enum value passes.
                RuleFor(x => x.Type).Must(x => x != ApiUserType.None).WithMessage(Resources.NextValueMustBeSelectedDD + " '" + Resources.Type + "'");
                When(x => x.IsMediaBox, () =>
                {
                    // A MediaBox user may keep at most one live schedule. Entries marked deleted
                    // or detached are not counted, so two live entries plus one deleted entry give
                    // a count of 2 and fail.
                    RuleFor(x => x.ApiUserSchedules.Count(e => e.NotDeletedNotDetached())).LessThanOrEqualTo(1).WithName(Resources.SchedulesDD);
                });
            }
        }        
        public TrulyObservableCollection<ApiUserSchedule> ApiUserSchedules { get; set; }
        public TrulyObservableCollection<ApiUserCategory> ApiUserCategories { get; set; }
        public List<Player> StreamPlayers { get; set; }
        public List<ApiUserPlayBlock> ApiUserPlayBlocks { get; set; }
        public List<Network> Networks { get; }
        public List<User> Users { get; }
        public List<ApiUserType> Types { get; }
        public List<AllowedBlocks> AllowedBlocksTypes { get; }
        /// <summary>
        /// True only while the model state is New; any other state counts as an existing user.
        /// </summary>
        public bool IsAdded => ModelState == ModelStateEnum.New;
        public bool CovenanteeNotNull => Covenantee != null;
        public bool IsMediaBox => Type == ApiUserType.MediaBox;
        /// <summary>
        /// Each category property is recomputed on every read from ApiUserCategories and is null
        /// when no entry of that media type has a category. Their change notifications come from
        /// the collection handler set up in the constructor.
        /// </summary>
        public PhCategory CommercialsCategory => ApiUserCategoryByType(MediaType.Commercial)?.Category;
        public PhCategory JinglesCategory => ApiUserCategoryByType(MediaType.Jingle)?.Category;
        public PhCategory MusicCategory => ApiUserCategoryByType(MediaType.Music)?.Category;
        public PhCategory ProgramCategory => ApiUserCategoryByType(MediaType.Program)?.Category;
        public PhCategory NewsCategory => ApiUserCategoryByType(MediaType.News)?.Category;

        /// <summary>
        /// Fixed attribute id passed with every category lookup in EditPhCategoryClick.
        /// </summary>
        private const int CATEGORY_ATTRIBUTE_ID = 1;

        private readonly Window _currentWindow;
        /// <summary>
        /// Native handle of the owner window; it is converted to int for the category browser call.
        /// </summary>
        private readonly nint _parentWindow;

        private string _name;
        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                    return;
                _name = value;
                // Raised on every accepted change so the Name rules (non-empty, at most 128
                // characters) are queried again.
                OnErrorsChanged(nameof(Name));
                // Keeps the covenantee name derived from the user name: with a prefix P and Name
                // "Studio" it becomes "P_Studio". It is only updated here, so a Covenantee
                // assigned later keeps whatever name it had.
                if (CovenanteeNotNull)
                {
                    Covenantee.Name = $"{Covenantee.COVENANTEE_NAME_PREFIX}_{value}";
                }
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(Name));
            }
        }

        private int? _networkId;
        public int? NetworkId
        {
            get { return _networkId; }
            set
            {
                if (value == _networkId)
                    return;

                // Schedules and play blocks belong to the selected network (see
                // ItemNoBindSchedules and ItemTariffScales), so switching networks needs
                // confirmation whenever any live entry exists. Answering No returns early, and the
                // network stays unchanged with no notifications.
                if (ApiUserSchedules.Any(x => x.NotDeletedNotDetached()) || ApiUserPlayBlocks.Any(x => x.NotDeletedNotDetached()))
                {
                    var choice = MessageBox.Show(Resources.MessageChangeNetworkAndEmptySchedulesAndAllowedBlocks, 
                        Resources.Warning, 
                        MessageBoxButton.YesNo, 
                        MessageBoxImage.Warning);

                    if (choice != MessageBoxResult.Yes)
                        return;

                    // Every entry is passed through SetDeletedOrDetachedState, including ones that
                    // are already deleted or detached, not only the live ones.
                    foreach (var model in ApiUserSchedules)
                    {
                        model.SetDeletedOrDetachedState();
                    }

                    foreach (var model in ApiUserPlayBlocks)
                    {
                        model.SetDeletedOrDetachedState();
                    }
                }

                // Reached directly when nothing is bound, or after the user confirms and all
                // entries have been cleared.
                _networkId = value;
                OnErrorsChanged(nameof(NetworkId));
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(NetworkId));
            }
        }

        private ApiUserSchedule _selectedApiUserSchedule;
        public ApiUserSchedule SelectedApiUserSchedule
        {
            get { return _selectedApiUserSchedule; }
            set
            {
                if (Equals(value, _selectedApiUserSchedule))
                    return;
                _selectedApiUserSchedule = value;
                OnPropertyChanged(nameof(SelectedApiUserSchedule));
            }
        }

        private Covenantee _covenantee;
        public Covenantee Covenantee
        {
            get { return _covenantee; }
            set
            {
                if (Equals(value, _covenantee))
                    return;
                _covenantee = value;
                OnPropertyChanged(nameof(Covenantee));
            }
        }

        private Player _basePlayer;
        public Player BasePlayer
        {
            get { return _basePlayer; }
            set
            {
                if (Equals(value, _basePlayer))
                    return;
                _basePlayer = value;
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(BasePlayer));
            }
        }

        private string _details;
        public string Details
        {
            get { return _details; }
            set
            {
                if (value == _details)
                    return;
                _details = value;
                OnErrorsChanged(nameof(Details));
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(Details));
            }
        }

        private ApiUserType _type;
        public ApiUserType Type
        {
            get { return _type; }
            set
            {
                if (value == _type)
                    return;

                // The state changes first, then IsMediaBox is notified because it is derived from
                // Type. Only after that are the dependent settings adjusted.
                _type = value;
                OnErrorsChanged(nameof(Type));
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(Type));
                OnPropertyChanged(nameof(IsMediaBox));

                // Only MediaBox users may keep CanReadAnyPh, so switching to any other type clears
                // it.
                if (!IsMediaBox)
                {
                    CanReadAnyPh = false;
                }

                // Both resets do nothing while Config is null, which is the case when the
                // constructor sets the first Type.
                ResetAllowedBlocksByApiUserType();
                ResetHistoryDaysLimitByApiUserType();
            }
        }

        private string _apiKey;
        public string ApiKey
        {
            get { return _apiKey; }
            set
            {
                if (value == _apiKey)
                    return;
                _apiKey = value;
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(ApiKey));
            }
        }

        private readonly ModelRepository _modelRepository;
        private bool _canReadAnyPh;
        public bool CanReadAnyPh
        {
            get { return _canReadAnyPh; }
            set
            {
                if (value == _canReadAnyPh)
                    return;
                _canReadAnyPh = value;
                OnErrorsChanged(nameof(CanReadAnyPh));
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(CanReadAnyPh));
            }
        }

        private ApiUserConfigViewModel _config;
        public ApiUserConfigViewModel Config
        {
            get { return _config;}
            set
            {
                if (Equals(value, _config))
                    return;
                // Detaching from the old config stops a replaced config from still marking this
                // user Modified. Attaching to the new one makes its edits propagate through
                // ConfigPropertyChanged.
                if (_config != null)
                {
                    _config.PropertyChanged -= ConfigPropertyChanged;
                }
                _config = value;
                if (_config != null)
                {
                    _config.PropertyChanged += ConfigPropertyChanged;
                }
                OnErrorsChanged(nameof(Config));
                SetModelState(ModelStateEnum.Modified, false);
                OnPropertyChanged(nameof(Config));
            }
        }

        public ICommand AddScheduleClickCommand { get; }
        public ICommand EditScheduleClickCommand { get; }
        public ICommand DeleteScheduleClickCommand { get; }
        public ICommand EditPhCategoryClickCommand { get; }
        public ICommand ChangeApiKeyClickCommand { get; }
        public ICommand SelectAllowedBlocksCommand { get; }

        /// <summary>
        /// Stores the shared repository, windows and lookup lists, then builds the choices,
        /// collections and commands. Config is not set here.
        /// </summary>
        public ApiUserViewModel(ModelRepository model_repository, Window current_window, nint parent_window, List<Network> networks, List<User> users) : base(new ApiUserValidator())
        {
            _modelRepository = model_repository;
            _currentWindow = current_window;
            _parentWindow = parent_window;
            Networks = networks;
            Users = users;

            // None is left out of the choices. Assigning the first remaining value runs the Type
            // setter, which raises notifications and marks the model Modified.
            Types = Enum.GetValues(typeof(ApiUserType)).Cast<ApiUserType>().Where(t => t != ApiUserType.None).ToList();
            Type = Types.FirstOrDefault();

            AllowedBlocksTypes = Enum.GetValues(typeof(AllowedBlocks)).Cast<AllowedBlocks>().ToList();

            ApiUserSchedules = new TrulyObservableCollection<ApiUserSchedule>();
            // Collection changes are re-raised as a change of the property itself, so bindings to
            // ApiUserSchedules refresh.
            ApiUserSchedules.CollectionChanged += (s, a) =>
            {
                OnPropertyChanged(nameof(ApiUserSchedules));
            };

            ApiUserCategories = new TrulyObservableCollection<ApiUserCategory>();
            // Adding or removing a category entry can change any of the five per-type category
            // properties, so all five are notified together.
            ApiUserCategories.CollectionChanged += (s, a) =>
            {
                OnPropertyChanged(nameof(ApiUserCategories));
                OnPropertyChanged(nameof(CommercialsCategory));
                OnPropertyChanged(nameof(JinglesCategory));
                OnPropertyChanged(nameof(MusicCategory));
                OnPropertyChanged(nameof(ProgramCategory));
                OnPropertyChanged(nameof(NewsCategory));
            };

            StreamPlayers = new List<Player>();
            ApiUserPlayBlocks = new List<ApiUserPlayBlock>();

            AddScheduleClickCommand = new RelayCommand(AddScheduleClick, CanAddScheduleClick);
            EditScheduleClickCommand = new RelayCommand(EditScheduleClick, CanEditScheduleClick);
            DeleteScheduleClickCommand = new RelayCommand(DeleteScheduleClick, () => SelectedApiUserSchedule != null);
            // The command parameter is cast directly to MediaType; any other parameter type throws
            // an InvalidCastException.
            EditPhCategoryClickCommand = new RelayCommand(o => EditPhCategoryClick((MediaType)o));
            ChangeApiKeyClickCommand = new RelayCommand(ChangeApiKeyClick);
            SelectAllowedBlocksCommand = new RelayCommand(SelectAllowedBlocksClick, CanSelectAllowedBlocksClick);
        }

        /// <summary>
        /// MediaBox users get AllowedBlocks.All and every other type gets OnlyLinked; nothing
        /// happens without a Config.
        /// </summary>
        public void ResetAllowedBlocksByApiUserType()
        {
            if (Config != null)
            {
                Config.AllowedBlocks = IsMediaBox ? AllowedBlocks.All : AllowedBlocks.OnlyLinked;
            }
        }

        /// <summary>
        /// MediaBox users get the default history days limit and every other type gets 0. Nothing
        /// happens when Config or its ApiConfig is null.
        /// </summary>
        public void ResetHistoryDaysLimitByApiUserType()
        {
            if (Config?.ApiConfig != null)
            {
                Config.ApiConfig.HistoryDaysLimit = IsMediaBox ? IntegrationApiConfig.DEFAULT_DAYS_LIMIT : 0;
            }
        }

        /// <summary>
        /// Compares the live play block ids with the dialog's result. With initial ids [1,2,3] and
        /// result [2,3,4], block 1 is marked deleted/detached and a New entry for block 4 is
        /// appended. A missing network, a cancelled dialog or an unchanged selection leaves
        /// everything as it was.
        /// </summary>
        private void SelectAllowedBlocksClick()
        {
            if (!NetworkId.HasValue)
                return;

            // Only live entries count as the current selection, both for the dialog's starting
            // state and for the comparison after it.
            var initial_ids = ApiUserPlayBlocks.Where(x => x.NotDeletedNotDetached()).Select(x => x.PlayBlockId).ToList();

            var dialog = new SelectAllowedBlocksDialogViewModel(NetworkId.Value, initial_ids);
            if (!MediaIntegrationDialogManager.ShowDialog(dialog, _currentWindow).GetValueOrDefault())
                return;

            if (!dialog.HasChanged)
                return;

            var new_ids = dialog.AllowedBlockIds;
            foreach (var block_id in initial_ids.Except(new_ids))
            {
                var trg = ApiUserPlayBlocks.Find(x => x.PlayBlockId == block_id);
                if (trg == null)
                    continue;
                trg.SetDeletedOrDetachedState();
            }

            // New entries are linked to this user's Id and start in the New state.
            ApiUserPlayBlocks.AddRange(new_ids.Except(initial_ids).Select(x => new ApiUserPlayBlock() { ModelState = ModelStateEnum.New, ApiUserId = Id, PlayBlockId = x }));
        }

        /// <summary>
        /// Blocks can be picked individually only in OnlyLinked mode, the mode
        /// ResetAllowedBlocksByApiUserType gives every non-MediaBox type.
        /// </summary>
        private bool CanSelectAllowedBlocksClick()
        {
            return Config.AllowedBlocks == AllowedBlocks.OnlyLinked;
        }

        /// <summary>
        /// Any property change inside the config is treated as a change of Config itself:
        /// validation is re-queried and the user is marked Modified.
        /// </summary>
        private void ConfigPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnErrorsChanged(nameof(Config));
            SetModelState(ModelStateEnum.Modified, false);
            OnPropertyChanged(nameof(Config));
        }

        /// <summary>
        /// Adding needs the selected network to have at least one schedule not yet bound and at
        /// least one tariff scale; both are empty when no network is selected.
        /// </summary>
        private bool CanAddScheduleClick()
        {
            return ItemNoBindSchedules.Any() && ItemTariffScales.Any();
        }
        /// <summary>
        /// The dialog starts with the first free schedule and tariff scale selected. After OK, the
        /// new entry is added as New and becomes the selection, which also enables edit and delete.
        /// </summary>
        private void AddScheduleClick()
        {
            var dialog = new ApiUserScheduleEditorDialogViewModel
            {
                TariffScales = ItemTariffScales,
                SelectedTariffScale = ItemTariffScales.FirstOrDefault(),
                Schedules = ItemNoBindSchedules,
                SelectedSchedule = ItemNoBindSchedules.FirstOrDefault()
            };
            if (!MediaIntegrationDialogManager.ShowDialog(dialog, _currentWindow).GetValueOrDefault())
                return;

            var api_user_schedule = new ApiUserSchedule()
            {
                ApiUserId = Id,
                ModelState = ModelStateEnum.New,
                Schedule = dialog.SelectedSchedule,
                TariffScale = dialog.SelectedTariffScale
            };
            ApiUserSchedules.Add(api_user_schedule);
            SelectedApiUserSchedule = api_user_schedule;
        }

        private bool CanEditScheduleClick()
        {
            return SelectedApiUserSchedule != null && ItemTariffScales.Any();
        }
        /// <summary>
        /// Only the current schedule is offered, so the dialog can change just the tariff scale.
        /// The preselected scale is matched by Id, not by reference.
        /// </summary>
        private void EditScheduleClick()
        {
            var dialog = new ApiUserScheduleEditorDialogViewModel
            {
                TariffScales = ItemTariffScales,
                SelectedTariffScale = ItemTariffScales.FirstOrDefault(t => t.Id == SelectedApiUserSchedule.TariffScale.Id),
                Schedules = new List<Schedule>() { SelectedApiUserSchedule.Schedule },
                SelectedSchedule = SelectedApiUserSchedule.Schedule
            };
            if (!MediaIntegrationDialogManager.ShowDialog(dialog, _currentWindow).GetValueOrDefault())
                return;

            // The schedule itself stays the same; only the tariff scale is replaced and the entry
            // is marked Modified.
            SelectedApiUserSchedule.TariffScale = dialog.SelectedTariffScale;
            SelectedApiUserSchedule.SetModelState(ModelStateEnum.Modified, false);
        }

        /// <summary>
        /// After confirmation the selected entry is marked deleted/detached, and the selection
        /// moves to the first remaining live entry. With none left it becomes null, which disables
        /// the edit and delete commands.
        /// </summary>
        private void DeleteScheduleClick()
        {
            var choice = MessageBox.Show(Resources.MessageDeleteSchedule, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (choice != MessageBoxResult.Yes)
                return;
            SelectedApiUserSchedule.SetDeletedOrDetachedState();
            SelectedApiUserSchedule = ApiUserSchedules.FirstOrDefault(x => x.NotDeletedNotDetached());
        }

        /// <summary>
        /// Schedules of entries that are neither Deleted nor Detached, that is, schedules already
        /// bound to this user.
        /// </summary>
        private IEnumerable<Schedule> ItemBindSchedules => ApiUserSchedules.Where(model => model.ModelState != ModelStateEnum.Deleted && model.ModelState != ModelStateEnum.Detached).Select(st => st.Schedule);
        private IEnumerable<Schedule> ItemNoBindSchedules
        {
            get
            {
                if (!NetworkId.HasValue)
                    return Enumerable.Empty<Schedule>();
                // Schedules of the selected network minus the bound ones, compared by Id. If the
                // network has schedules 1, 2 and 3 and schedule 2 is bound, the result is 1 and 3.
                // The sequence is re-evaluated each time it is enumerated.
                return Networks.Where(n => n.Id == NetworkId).SelectMany(n => n.Schedules).Except(ItemBindSchedules, a => a.Id, b => b.Id);
            }
        }

        /// <summary>
        /// Opens the category browser for the requested media type, then stores the first chosen
        /// category in the entry for that type, creating the entry if needed.
        /// </summary>
        private void EditPhCategoryClick(MediaType type)
        {
            string[] guids = null;
            MediaType sel_type = default;
            var dlg = Solrovan.SolrovanEnvironment.MdbEngineImpl.BrowseForDbCategories(_parentWindow.ToInt32(), type, ref sel_type, ref guids);
            if (!dlg)
                return;

            // A category of a different media type is rejected with a warning, and nothing is
            // changed.
            if (sel_type != type)
            {
                MessageBox.Show(Resources.PhonogramCategoryMustBeOfTypeDD + " " + type.GetDescription(), Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A null or empty result from the browser ends the method silently.
            var guid = guids != null ? guids.FirstOrDefault() : null;
            if (string.IsNullOrEmpty(guid))
                return;

            try
            {
                // Failures while loading or applying the category are logged with the expanded
                // exception and reported in a message box. The loading call comes first, so if it
                // throws, no entry is changed.
                var model = _modelRepository.GetPhCategory(CATEGORY_ATTRIBUTE_ID, type, guid);

                var find_ph = ApiUserCategoryByType(type);
                if (find_ph == null)
                {
                    find_ph = new ApiUserCategory
                    {
                        ModelState = ModelStateEnum.New,
                        ApiUserId = Id
                    };
                    ApiUserCategories.Add(find_ph);
                }
                find_ph.Category = model;
                find_ph.SetModelState(ModelStateEnum.Modified, false);

                // Among the media types, only a commercial category change also marks the user
                // itself Modified.
                if (type == MediaType.Commercial)
                {
                    SetModelState(ModelStateEnum.Modified, false);
                }
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog(Resources.MessageErrorLoadCategoryData + ": " + ExceptionExpander.Expand(ex), Solrovan.Sys.EVT_LOG_TYPE.Error);
                MessageBox.Show(Resources.MessageErrorLoadCategoryData, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Matches on the type of the assigned category, so an entry whose Category is null is
        /// never found.
        /// </summary>
        private ApiUserCategory ApiUserCategoryByType(MediaType type)
        {
            return ApiUserCategories.FirstOrDefault(x => x.Category != null && x.Category.Type == type);
        }

        /// <summary>
        /// A new key is generated only after confirmation; assigning it through the ApiKey setter
        /// marks the user Modified.
        /// </summary>
        private void ChangeApiKeyClick()
        {
            var choice = MessageBox.Show(Resources.MessageChangeApiKey, Resources.Warning, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (choice != MessageBoxResult.Yes)
                return;

            ApiKey = ApiKeyGenerator.Generate();
        }

        /// <summary>
        /// Tariff scales of the selected network; the sequence is empty when no network is selected
        /// or no network has that Id.
        /// </summary>
        private IEnumerable<TariffScale> ItemTariffScales
        {
            get
            {
                if (!NetworkId.HasValue)
                    return Enumerable.Empty<TariffScale>();

                return Networks.Where(n => n.Id == NetworkId).SelectMany(n => n.TariffScales);
            }
        }
    }
}
