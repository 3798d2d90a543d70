/*
 * Shows the debug log entries of an external API service and whether that service reports its
 * Digispot side as on. The service URL lives in a node of the plugin settings container: the
 * constructor finds or creates the node and reads the URL from it, falling back to a localhost
 * default. Every later change to ApiServiceUrl is written back to that node. UpdateItemsCommand
 * fetches the logs and the availability flag over HTTP under a shared 30-second timeout and
 * assigns the results on the dispatcher captured at construction. Failures are logged and shown in
 * a message box.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using CommonUtils;
using CommonUtils.Collections;
using CommonUtils.Log.Helpers;
using Solrovan;
using Newtonsoft.Json;
using WpfUtils.Notifiers;
using MediaIntegration;
using MediaIntegration.Utils;

namespace MediaIntegration.ViewModels.Logs
{
    /// <summary>
    /// Shape of one entry in the JSON array returned by the debug logs endpoint; Json.NET fills the
    /// properties by matching names.
    /// </summary>
    public class MemoryLoggerRepoItem
    {
        public DateTime TimeStamp { get; set; }
        public string LoggerName { get; set; }
        public string Level { get; set; }
        public string FormattedMessage { get; set; }
        public int SequenceID { get; set; }
    }

    public class ApiLogsViewModel : BaseNotifier
    {
        /// <summary>
        /// Sent in the api_key header with every request.
        /// </summary>
        private const string SETTINGS_API_KEY = "<API_KEY>";
        private const string API_KEY_HEADER = "api_key";
        private const string DEBUG_LOGS_URI = "api/SystemInfo/DebugLogs";
        private const string CHECK_DIGISPOT_API_URI = "api/SystemInfo/Digispot";
        private const string DEFAULT_API_SERVICE_URL = "http://localhost:5006";

        private readonly Dispatcher _dispatcher;
        private List<MemoryLoggerRepoItem> _items = new List<MemoryLoggerRepoItem>();
        private string _apiServiceUrl;
        private SolrovanApiServiceAvailability _digispotIsOnValue;

        /// <summary>
        /// May stay null if finding or creating the node failed; reads then fall back to the
        /// default URL, and writes throw inside their try blocks and are logged.
        /// </summary>
        private IValueContainer _settingsNode;

        public ICommand UpdateItemsCommand { get; }
        public ICommand CopyToClipBoardCommand { get; }

        public List<MemoryLoggerRepoItem> Items
        {
            get => _items;
            set
            {
                if (Equals(value, _items)) return;
                _items = value;
                OnPropertyChanged(nameof(Items));
            }
        }

        public SolrovanApiServiceAvailability DigispotIsOnValue
        {
            get => _digispotIsOnValue;
            set
            {
                if (value == _digispotIsOnValue) return;
                _digispotIsOnValue = value;
                OnPropertyChanged(nameof(DigispotIsOnValue));
            }
        }

        public string ApiServiceUrl
        {
            get => _apiServiceUrl;
            set
            {
                if (value == _apiServiceUrl) return;
                _apiServiceUrl = value;

                // A null URL is kept in memory but never written to the settings node.
                if (_apiServiceUrl != null)
                    ActualizeApiServiceUrl();

                OnPropertyChanged(nameof(ApiServiceUrl));
            }
        }

        private void ActualizeApiServiceUrl()
        {
            try
            {
                _settingsNode.SetValue(nameof(ApiServiceUrl), ApiServiceUrl);
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog(ExceptionExpander.Expand(ex) ?? "");
            }
        }

        public bool UpdateInProgress { get; set; }

        public ApiLogsViewModel(IValueContainer main_plugin_settings_container)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;

            // Must run before the ApiServiceUrl assignment below, because that setter writes
            // through _settingsNode.
            InitSettingsNode(main_plugin_settings_container);

            // A stored value wins; if the node or the value is missing, the default is used and
            // the setter writes it back.
            ApiServiceUrl = Convert.ToString(_settingsNode?.GetValue(nameof(ApiServiceUrl)) ?? DEFAULT_API_SERVICE_URL);

            // Can execute only while no update is running, which keeps fetches from overlapping.
            UpdateItemsCommand = new RelayCommandAsync(UpdateItemsAsync,
                () =>
                {
                    return UpdateInProgress == false;
                });

            CopyToClipBoardCommand = new RelayCommand(CopyToClipBoard);
        }

        private void InitSettingsNode(IValueContainer main_plugin_settings_container)
        {
            try
            {
                _settingsNode = main_plugin_settings_container.FindNode(nameof(ApiLogsViewModel));
                if (_settingsNode != null) return;

                // A new node is seeded with the default URL, so later reads find a value.
                _settingsNode = main_plugin_settings_container.CreateNode(nameof(ApiLogsViewModel), nameof(ApiLogsViewModel));

                _settingsNode.SetValue(nameof(ApiServiceUrl), DEFAULT_API_SERVICE_URL);
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog(ExceptionExpander.Expand(ex) ?? "");
            }
        }

        private void CopyToClipBoard(object obj)
        {
        }

        private async Task UpdateItemsAsync()
        {
            // Returns before UpdateInProgress is set, so an empty URL leaves the command state as
            // it was.
            if (string.IsNullOrEmpty(ApiServiceUrl)) return;

            try
            {
                UpdateInProgress = true;

                // One token covers both requests, so together they share the 30 seconds.
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    var token = cts.Token;

                    using (var client = new HttpClient
                    {
                        BaseAddress = new Uri(ApiServiceUrl.TrimEnd(new[] { '/' }).TrimEnd(new[] { '\\' }))
                    })
                    {
                        client.DefaultRequestHeaders.TryAddWithoutValidation(API_KEY_HEADER, SETTINGS_API_KEY);

                        var response = await client.GetAsync(DEBUG_LOGS_URI, token);
                        // A non-success status throws into the catch below, so the availability
                        // check is skipped and Items keeps its previous list.
                        response.EnsureSuccessStatusCode();

                        var body = await response.Content.ReadAsStringAsync();

                        // Sorts newest first, so sequence IDs 3, 1, 2 end up as 3, 2, 1. Assigning
                        // on the dispatcher keeps the bound list change on the UI thread.
                        await _dispatcher.InvokeAsync(() => Items = JsonConvert.DeserializeObject<List<MemoryLoggerRepoItem>>(body).OrderByDescending(x => x.SequenceID).ToList());

                        response = await client.GetAsync(CHECK_DIGISPOT_API_URI, token);
                        // A failed availability request is not treated as an error;
                        // DigispotIsOnValue keeps its last value.
                        if (response.IsSuccessStatusCode)
                        {
                            body = await response.Content.ReadAsStringAsync();
                            // The body must be a JSON boolean; true maps to On and false to Off.
                            var is_on = JsonConvert.DeserializeObject<bool>(body);
                            await _dispatcher.InvokeAsync(() => DigispotIsOnValue = is_on ? SolrovanApiServiceAvailability.On : SolrovanApiServiceAvailability.Off);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.DoDbgLog($"{Properties.Resources.MessageErrorGetDebugLogs}: {ExceptionExpander.Expand(ex)}");
                await _dispatcher.InvokeAsync(() => MessageBox.Show(Properties.Resources.MessageErrorGetDebugLogs, Properties.Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error));
            }
            finally
            {
                // Runs after both success and failure, so the command becomes available again.
                await _dispatcher.InvokeAsync(() => UpdateInProgress = false);
            }
        }
    }
}
