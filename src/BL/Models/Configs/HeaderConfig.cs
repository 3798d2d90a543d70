/*
 * A name and value pair serialised under the keys name and value, raising a change notice through
 * BaseNotifier only when a value actually differs, since equal assignments return early. IsValid
 * needs both texts non-null and holding a non-whitespace character.
 */
using CommonUtils;
using Newtonsoft.Json;

namespace MediaIntegration.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class HeaderConfig : BaseNotifier
    {
        private string _name;
        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get { return _name; }
            set
            {
                if (value == _name)
                    return;

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        private string _value;
        [JsonProperty(PropertyName = "value")]
        public string Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;

                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public bool IsValid()
        {
            return !(string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(Value));
        }
    }
}
