/*
 * Editable limits for the integration API (planning days, history days and reserve interval) plus
 * a permissions view model, checked by IntegrationApiConfigValidator. Each limit setter raises
 * ErrorsChanged before PropertyChanged, so bound error displays re-query validation for the new
 * value. Permissions is forwarded the same way ApiUserConfigViewModel forwards ApiConfig. As a
 * result, a permissions edit travels up through this object to any listener on the enclosing
 * config.
 */
using FluentValidation;
using MediaIntegration.BL.Models.Configs;
using MediaIntegration.Properties;
using MediaIntegration.Utils;
using MediaIntegration.ViewModels.Permissions;

namespace MediaIntegration.ViewModels.ApiUsers
{
    public class IntegrationApiConfigViewModel : BaseDataErrorInfoNotifier
    {
        private int _daysLimit;
        private int _historyDaysLimit;
        private int _reserveIntervalLimit;
        private PermissionsViewModel _permissions;

        public int DaysLimit
        {
            get => _daysLimit;
            set
            {
                if (value == _daysLimit) return;
                _daysLimit = value;
                OnErrorsChanged(nameof(DaysLimit));
                OnPropertyChanged(nameof(DaysLimit));
            }
        }

        public int HistoryDaysLimit
        {
            get => _historyDaysLimit;
            set
            {
                if (value == _historyDaysLimit) return;
                _historyDaysLimit = value;
                OnErrorsChanged(nameof(HistoryDaysLimit));
                OnPropertyChanged(nameof(HistoryDaysLimit));
            }
        }

        public int ReserveIntervalLimit
        {
            get => _reserveIntervalLimit;
            set
            {
                if (value == _reserveIntervalLimit) return;
                _reserveIntervalLimit = value;
                OnErrorsChanged(nameof(ReserveIntervalLimit));
                OnPropertyChanged(nameof(ReserveIntervalLimit));
            }
        }

        public PermissionsViewModel Permissions
        {
            get => _permissions;
            set
            {
                if (Equals(value, _permissions)) return;
                // Drop the subscription on the previous permissions object so that only the
                // current one forwards its changes.
                if (_permissions != null)
                {
                    _permissions.PropertyChanged -= PermissionsPropertyChanged;
                }

                _permissions = value;
                if (_permissions != null)
                {
                    _permissions.PropertyChanged += PermissionsPropertyChanged;
                }

                OnPropertyChanged(nameof(Permissions));
            }
        }

        /// <summary>
        /// Any nested permissions change is reported as Permissions itself changing.
        /// ApiUserConfigViewModel in turn re-reports it as an ApiConfig change.
        /// </summary>
        private void PermissionsPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Permissions));
        }


        public IntegrationApiConfigViewModel() : base(new IntegrationApiConfigValidator())
        {
        }
    }

    public class IntegrationApiConfigValidator : BaseDataErrorInfoNotifierValidator<IntegrationApiConfigViewModel>
    {
        public IntegrationApiConfigValidator()
        {
            // All three ranges are inclusive. DaysLimit runs from 0 to
            // IntegrationApiConfig.MAX_DAYS_LIMIT, HistoryDaysLimit from 0 to 180, and
            // ReserveIntervalLimit from 1 to its maximum. For example, a HistoryDaysLimit of 181
            // fails while 0 passes, and unlike the other two a ReserveIntervalLimit of 0 fails.
            // WithName puts the localized field name into the messages.
            RuleFor(x => x.DaysLimit).InclusiveBetween(0, IntegrationApiConfig.MAX_DAYS_LIMIT).WithName(Resources.MediaPlanningDaysLimit);
            RuleFor(x => x.HistoryDaysLimit).InclusiveBetween(0, 180).WithName(Resources.MediaHistoryDaysLimit);
            RuleFor(x => x.ReserveIntervalLimit).InclusiveBetween(1, IntegrationApiConfig.MAX_RESERVE_INTERVAL_LIMIT)
                .WithName(Resources.MediaPlanReserveIntervalLimit);
        }
    }
}
