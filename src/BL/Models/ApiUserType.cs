/*
 * Kinds of API user, shown through their Description text; None is value 0 and so the default.
 */
using System.ComponentModel;

namespace MediaIntegration.BL.Models
{
    [TypeConverter(typeof(Utils.EnumToDescriptionConverter))]
    public enum ApiUserType
    {
        [Description("")]
        None,
        [Description("GETRADIO")]
        GetRadio,
        [Description("AdOne Solutions")]
        AdOne,
        [Description("MediaBox")]
        MediaBox
    }
}
