/*
 * One play block inside a grid clock. Only IsAllowed raises a change notification, and GridClockVM
 * reads it to compute HasAllowed.
 */
using CommonUtils;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
    public class PlayBlockVM : BaseNotifier
    {
        private bool _isAllowed;

        public int Id { get; set; }

        public int GridBlockId { get; set; }

        public int ClockId { get; set; }

        public string Name { get; set; }

        public int BeginTime { get; set; }

        public int Duration { get; set; }

        public int Type { get; set; }

        /// <summary>
        /// A plain cast with no range check, so an int outside the enum comes back as an unnamed
        /// BlockMediaType value.
        /// </summary>
        public BlockMediaType TypeName => (BlockMediaType)Type;

        public int? RuntimeMs { get; set; }

        public bool IsAllowed
        {
            get => _isAllowed;
            set
            {
                if (value == _isAllowed) return;
                _isAllowed = value;
                OnPropertyChanged(nameof(IsAllowed));
            }
        }
    }
}
