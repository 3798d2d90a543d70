/*
 * Media types a grid block can have, each tied to a MediaTypes value so that a cast between the
 * two enums keeps the meaning; labels come from localized resources. Program carries
 * MediaTypes.Playlist and Block carries MediaTypes.DayPartObject, so names here differ from the
 * values they hold.
 */
using CommonUtils;
using Solrovan;
using Solrovan.Helpers;
using D3API.ClientObjects.Playbacks;
using MediaIntegration.Properties;

namespace MediaIntegration.ViewModels.Dialogs.Grids
{
	[System.ComponentModel.TypeConverter(typeof(MediaIntegration.Utils.EnumToDescriptionConverter))]
    public enum BlockMediaType
    {
        [LocalizedDescription(nameof(Resources.BlockMediaType_Undefined), typeof(Resources))] 
        Undefined = (int)MediaTypes.None,
        [LocalizedDescription(nameof(Resources.BlockMediaType_Commercials), typeof(Resources))] 
        Commercials = (int)MediaTypes.Commercials,
        [LocalizedDescription(nameof(Resources.BlockMediaType_News), typeof(Resources))] 
        News = (int)MediaTypes.News,
        [LocalizedDescription(nameof(Resources.BlockMediaType_Program), typeof(Resources))] 
        Program = (int)MediaTypes.Playlist,
        [LocalizedDescription(nameof(Resources.BlockMediaType_Music), typeof(Resources))] 
        Music = (int)MediaTypes.Music,
        [LocalizedDescription(nameof(Resources.BlockMediaType_Block), typeof(Resources))] 
        Block = (int)MediaTypes.DayPartObject
    };
}
