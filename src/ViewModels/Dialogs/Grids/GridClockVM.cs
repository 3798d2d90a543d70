/*
 * One clock (hour) of a grid day, holding its play blocks. HasAllowed records whether any block is
 * allowed, and GridDayVm aggregates it across its clocks.
 */
using System.Collections.Specialized;
using System.Linq;
using CommonUtils;
using CommonUtils.Collections;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
    public class GridClockVM : BaseNotifier
    {
        private bool _hasAllowed;

        public int Id { get; set; }

        public int DayId { get; set; }

        public int ClockPosId { get; set; }

        public string Name { get; set; }

        public int HourNum { get; set; }

        /// <summary>
        /// For example, HourNum 7 with Name "News" reads "7 - News".
        /// </summary>
        public string ViewName => $"{HourNum} - {Name}";

        public TrulyObservableCollection<PlayBlockVM> Blocks { get; }

        public GridClockVM()
        {
            Blocks = new TrulyObservableCollection<PlayBlockVM>();
            Blocks.CollectionChanged += BlocksOnCollectionChanged;
        }

        private void BlocksOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Recomputed each time Blocks raises CollectionChanged. An empty collection gives
            // false.
            HasAllowed = Blocks.Any(x => x.IsAllowed);
        }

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
