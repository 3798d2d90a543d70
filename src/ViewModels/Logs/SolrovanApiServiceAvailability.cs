/*
 * Availability of the Solrovan API service, shown as ?, OFF or ON; None, 0, is the unset state.
 */
using System.ComponentModel;

namespace MediaIntegration.ViewModels.Logs
{
	[System.ComponentModel.TypeConverter(typeof(MediaIntegration.Utils.EnumToDescriptionConverter))]
    public enum SolrovanApiServiceAvailability
    {
        [Description("?")]
        None,
        [Description("OFF")]
        Off,
        [Description("ON")]
        On
    }
}
