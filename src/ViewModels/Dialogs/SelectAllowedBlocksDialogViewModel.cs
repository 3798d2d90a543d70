/*
 * Drives a dialog where the user browses a four-level hierarchy of grids, days, clocks and play
 * blocks, and toggles whether each block is allowed. The constructor starts loading on a
 * thread-pool task, where the repository builds the grids for the given network and block IDs. The
 * result is passed back to the captured dispatcher, which fills Grids, picks an initial selection
 * and clears IsLoading. Each level's selection setter also announces its child collection, so
 * changing a grid refreshes the day list, a day the clocks, and a clock the blocks. HasChanged and
 * AllowedBlockIds expose the outcome of the toggling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommonUtils.Collections;
using CommonUtils.Log.Helpers;
using MediaIntegration.BL;
using MediaIntegration.BL.Models;
using MediaIntegration.ViewModels.Dialogs.Grids;
using MediaIntegration;
using MediaIntegration.Utils;
using WpfUtils.Notifiers;
using WpfUtils.Windows.BaseViewModels.Dialogs;

namespace MediaIntegration.ViewModels.Dialogs
{
    public class SelectAllowedBlocksDialogViewModel : BaseEditorDialogViewModel
    {
        private readonly int _networkId;
        private readonly List<int> _blockIds;
        /// <summary>
        /// Captured in the constructor, so it belongs to the thread that created the view model;
        /// LoadAsync uses it to run ModelToViewModel and the error display on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private GridVM _selectedGrid;
        private GridDayVm _selectedDay;
        private GridClockVM _selectedClock;
        private PlayBlockVM _selectedBlock;
        /// <summary>
        /// Filled by LoadAsync on the background task and read only in ModelToViewModel once the
        /// dispatcher runs it.
        /// </summary>
        private List<GridVM> _grids;
        private bool _isLoading;

        public ICommand ToggleAllowedCommand { get; }
        public TrulyObservableCollection<GridVM> Grids { get; } = new TrulyObservableCollection<GridVM>();

        public GridVM SelectedGrid
        {
            get => _selectedGrid;
            set
            {
                if (Equals(value, _selectedGrid)) return;
                _selectedGrid = value;
                OnPropertyChanged(nameof(SelectedGrid));
                // GridDays is derived from SelectedGrid, so it must be announced here for bindings
                // to pick up the new day list.
                OnPropertyChanged(nameof(GridDays));
            }
        }

        public TrulyObservableCollection<GridDayVm> GridDays => SelectedGrid?.Days;

        public GridDayVm SelectedDay
        {
            get => _selectedDay;
            set
            {
                if (Equals(value, _selectedDay)) return;
                _selectedDay = value;
                OnPropertyChanged(nameof(SelectedDay));
                OnPropertyChanged(nameof(GridClocks));
            }
        }

        public TrulyObservableCollection<GridClockVM> GridClocks => SelectedDay?.Clocks;

        public GridClockVM SelectedClock
        {
            get => _selectedClock;
            set
            {
                if (Equals(value, _selectedClock)) return;
                _selectedClock = value;
                OnPropertyChanged(nameof(SelectedClock));
                OnPropertyChanged(nameof(PlayBlocks));
            }
        }

        public TrulyObservableCollection<PlayBlockVM> PlayBlocks => SelectedClock?.Blocks;

        public PlayBlockVM SelectedBlock
        {
            get => _selectedBlock;
            set
            {
                if (Equals(value, _selectedBlock)) return;
                _selectedBlock = value;
                OnPropertyChanged(nameof(SelectedBlock));
            }
        }

        public override string WindowTitle { get; set; } = MediaIntegration.Properties.Resources.SelectAllowedBlocksDialogWindow_Title;

        public SelectAllowedBlocksDialogViewModel(int network_id, List<int> block_ids)
        {
            _networkId = network_id;
            _blockIds = block_ids;

            _dispatcher = Dispatcher.CurrentDispatcher;

            // The command can execute only while a block is selected, because ToggleAllowed
            // dereferences SelectedBlock.
            ToggleAllowedCommand = new RelayCommand(ToggleAllowed, () => SelectedBlock != null);

            // Set before loading starts, so the view shows the loading state until
            // ModelToViewModel or a load failure clears it.
            IsLoading = true;

            // The constructor returns immediately; LoadAsync catches and reports its own errors.
            Task.Run(async () => await LoadAsync());
        }

        #region Implementation of BaseEditorDialogViewModel

        protected override void ModelToViewModel()
        {
            try
            {
                // If the repository produced null, ForEach throws here; the catch logs it, and
                // execution still reaches SelectFirstBlock and clears IsLoading.
                _grids.ForEach(x => Grids.Add(x));
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog($"{Properties.Resources.MessageErrorLoadData}: {ExceptionExpander.Expand(ex)}");
            }

            SelectFirstBlock();
            IsLoading = false;
        }

        protected override bool CheckViewModel()
        {
            return true;
        }

        protected override bool ViewModelToModel()
        {
            return true;
        }

        #endregion

        #region Properties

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
        /// Flattens every block across all grids, days and clocks and keeps each allowed ID once.
        /// For example, allowed blocks 5, 7 and another 5 under a different clock yield [5, 7]. The
        /// list is computed on each read, so it reflects the latest toggles.
        /// </summary>
        public List<int> AllowedBlockIds => Grids
            .SelectMany(x => x.Days)
            .SelectMany(x => x.Clocks)
            .SelectMany(x => x.Blocks)
            .Where(x => x.IsAllowed)
            .Select(x => x.Id)
            .Distinct()
            .ToList();

        /// <summary>
        /// Becomes true at the first toggle and stays true even if the block is toggled back.
        /// </summary>
        public bool HasChanged { get; private set; }

        #endregion Properties

        private void ToggleAllowed()
        {
            HasChanged = true;
            SelectedBlock.IsAllowed = !SelectedBlock.IsAllowed;
        }

        private async Task LoadAsync()
        {
            try
            {
                var repo = new GridViewModelRepository(Solrovan.SolrovanEnvironment.MdbEngineImpl.GetDbConnectionString(Solrovan.Sys.DB_STR_TYPE.SYS));
                // Runs off the UI thread; the dispatcher call below is what lets ModelToViewModel
                // touch the bound collections.
                _grids = await repo.BuildGridsAsync(_networkId, _blockIds);
                await _dispatcher.InvokeAsync(ModelToViewModel);
            }
            catch (Exception e)
            {
                // Clears the loading state even though no grids were shown.
                IsLoading = false;

                await _dispatcher.InvokeAsync(() =>
                {
                    Logger.DoDbgLog($"{Properties.Resources.MessageErrorLoadData}: {ExceptionExpander.Expand(e)}");
                    MessageBox.Show(Properties.Resources.MessageErrorLoadData, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                });
            }
        }

        /// <summary>
        /// Chooses an initial path down the hierarchy, preferring at each level the first item
        /// marked as allowed and otherwise the first item. It stops at the first empty level and
        /// leaves lower selections untouched. For example, with grids A (nothing allowed) and B
        /// (something allowed), B is selected, then B's first day with HasAllowed.
        /// </summary>
        private void SelectFirstBlock()
        {
            SelectedGrid = Grids.FirstOrDefault(x => x.HasAllowed) ?? Grids.FirstOrDefault();

            if (SelectedGrid == null) return;
            SelectedDay = SelectedGrid.Days.FirstOrDefault(x => x.HasAllowed) ?? SelectedGrid.Days.FirstOrDefault();

            if (SelectedDay == null) return;
            SelectedClock = SelectedDay.Clocks.FirstOrDefault(x => x.HasAllowed) ?? SelectedDay.Clocks.FirstOrDefault();

            if (SelectedClock == null) return;
            SelectedBlock = SelectedClock.Blocks.FirstOrDefault(x => x.IsAllowed) ?? SelectedClock.Blocks.FirstOrDefault();
        }
    }
}
