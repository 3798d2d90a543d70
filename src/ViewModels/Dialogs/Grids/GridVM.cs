/*
 * Keeps a summary flag, HasAllowed, for a grid that is true when at least one of its days reports
 * HasAllowed. The flag is recomputed each time the Days collection raises CollectionChanged, and
 * with no days it is false.
 */
using System.Collections.Specialized;
using System.Linq;
using CommonUtils;
using CommonUtils.Collections;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
    public class GridVM : BaseNotifier
    {
        public int Id { get; set; }
        public string Name { get; set; }

        public TrulyObservableCollection<GridDayVm> Days { get; }

        public GridVM()
        {
            Days = new TrulyObservableCollection<GridDayVm>();
            Days.CollectionChanged += DaysOnCollectionChanged;
        }

        private void DaysOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasAllowed = Days.Any(x => x.HasAllowed);
        }

        private bool _hasAllowed;

        /// <summary>
        /// Notifies only on an actual change, so recomputing the same value stays silent.
        /// </summary>
        public bool HasAllowed
        {
            get => _hasAllowed;
            set
            {
                if (value == _hasAllowed) return;
                _hasAllowed = value;
                OnPropertyChanged(nameof(HasAllowed));
            }
        }
    }
}
