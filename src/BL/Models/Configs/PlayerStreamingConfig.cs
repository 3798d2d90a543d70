/*
 * Streaming settings for a base player: a public URL and a list of headers, with each change
 * raised as a property notice through BaseNotifier. The constructor hooks the first header list,
 * and the Headers setter moves the hook from the old list to the new one. Edits inside the current
 * list therefore surface as a Headers change, while a replaced list stops reporting.
 */
using System.Collections.Specialized;
using CommonUtils.Collections;
using Newtonsoft.Json;
using CommonUtils;

namespace MediaIntegration.BL.Models.Configs
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PlayerStreamingConfig : BaseNotifier
    {
        /// <summary>
        /// Needed because the field initialiser creates the list without going through the setter
        /// that would attach the handler.
        /// </summary>
        public PlayerStreamingConfig() => _headers.CollectionChanged += HeadersOnCollectionChanged;

        private string _publicUrl;
        [JsonProperty(PropertyName = "publicUrl")]
        public string PublicUrl
        {
            get { return _publicUrl; }
            set
            {
                if (value == _publicUrl)
                    return;

                _publicUrl = value;
                OnPropertyChanged(nameof(PublicUrl));
            }
        }

        private TrulyObservableCollection<HeaderConfig> _headers = new TrulyObservableCollection<HeaderConfig>();
        [JsonProperty(PropertyName = "headers")]
        public TrulyObservableCollection<HeaderConfig> Headers
        {
            get => _headers;
            set
            {
                // Assigning the same list instance again does nothing, which avoids unhooking and
                // rehooking it.
                if (Equals(value, _headers))
                    return;

                if (_headers != null)
                {
                    _headers.CollectionChanged -= HeadersOnCollectionChanged;
                }

                _headers = value;

                // Headers may be set to null; then no handler is attached and Headers reads null.
                if (_headers != null)
                {
                    _headers.CollectionChanged += HeadersOnCollectionChanged;
                }
                
                OnPropertyChanged(nameof(Headers));
            }
        }

        /// <summary>
        /// Any add, remove or reset in the list is reported as a change of the Headers property
        /// itself.
        /// </summary>
        private void HeadersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) 
            => OnPropertyChanged(nameof(Headers));
    }
}
