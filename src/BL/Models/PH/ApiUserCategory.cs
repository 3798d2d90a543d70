/*
 * Pairs an API user id with a PhCategory as a BaseModel whose setters raise a property change
 * notification only when the new value differs from the stored one.
 */
using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
    public class ApiUserCategory : BaseModel
    {
        private int _apiUserId;
        private PhCategory _category;

        public int ApiUserId
        {
            get => _apiUserId;
            set
            {
                if (value == _apiUserId)
                {
                    return;
                }

                _apiUserId = value;

                OnPropertyChanged(nameof(ApiUserId));
            }
        }

        public PhCategory Category
        {
            get => _category;
            set
            {
                // The static object Equals tolerates null on either side and defers to the
                // category's own equality when deciding.
                if (Equals(value, _category))
                {
                    return;
                }

                _category = value;

                OnPropertyChanged(nameof(Category));
            }
        }
    }
}
