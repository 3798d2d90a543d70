/*
 * Holds one API user's configuration for editing: its allowed blocks, an integration API config
 * view model and a base player streaming config. Each setter raises PropertyChanged only when the
 * value actually changes. For the two nested objects, the setter moves the PropertyChanged
 * subscription from the old instance to the new one. It then reports any change inside them as a
 * change of the whole property, so whoever listens on this object also sees edits made deep
 * inside. Validation comes from ApiUserConfigValidator, which is handed to the base constructor
 * and checks only ApiConfig.
 */
using MediaIntegration.BL.Models;
using MediaIntegration.BL.Models.Configs;
using MediaIntegration.Utils;

namespace MediaIntegration.ViewModels.ApiUsers
{
    public class ApiUserConfigViewModel : BaseDataErrorInfoNotifier
    {
        private IntegrationApiConfigViewModel _apiConfig;
        private AllowedBlocks _allowedBlocks;
        private PlayerStreamingConfig _basePlayerConfig;

        public AllowedBlocks AllowedBlocks
        {
            get => _allowedBlocks;
            set
            {
                if (value == _allowedBlocks) return;
                _allowedBlocks = value;
                OnPropertyChanged(nameof(AllowedBlocks));
            }
        }

        public IntegrationApiConfigViewModel ApiConfig
        {
            get => _apiConfig;
            set
            {
                if (Equals(value, _apiConfig)) return;
                // Detach from the outgoing config first, so its later edits no longer raise
                // ApiConfig notifications here and its event no longer holds a reference to this
                // object.
                if (_apiConfig != null)
                {
                    _apiConfig.PropertyChanged -= ApiConfigPropertyChanged;
                }

                _apiConfig = value;

                if (_apiConfig != null)
                {
                    _apiConfig.PropertyChanged += ApiConfigPropertyChanged;
                }

                OnPropertyChanged(nameof(ApiConfig));
            }
        }

        /// <summary>
        /// Whatever property changed inside the config is reported as ApiConfig itself changing, so
        /// a single binding or listener on ApiConfig catches every nested edit.
        /// </summary>
        private void ApiConfigPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ApiConfig));
        }

        public PlayerStreamingConfig BasePlayerConfig
        {
            get => _basePlayerConfig;
            set
            {
                if (Equals(value, _basePlayerConfig)) return;
                // Same swap as in ApiConfig: unsubscribe from the old value and subscribe to the
                // new one, so only the current player config forwards its changes.
                if (_basePlayerConfig != null)
                {
                    _basePlayerConfig.PropertyChanged -= BasePlayerConfigOnPropertyChanged;
                }

                _basePlayerConfig = value;
                if (_basePlayerConfig != null)
                {
                    _basePlayerConfig.PropertyChanged += BasePlayerConfigOnPropertyChanged;
                }

                OnPropertyChanged(nameof(BasePlayerConfig));
            }
        }

        private void BasePlayerConfigOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(BasePlayerConfig));
        }

        public ApiUserConfigViewModel() : base(new ApiUserConfigValidator())
        {
        }
    }

    public class ApiUserConfigValidator : BaseDataErrorInfoNotifierValidator<ApiUserConfigViewModel>
    {
        public ApiUserConfigValidator()
        {
            // ApiConfig is validated by running IntegrationApiConfigValidator on the nested
            // object. FluentValidation skips child validators for null values, so a null ApiConfig
            // raises no error here.
            RuleFor(x => x.ApiConfig).SetValidator(new IntegrationApiConfigValidator());
        }
    }
}
