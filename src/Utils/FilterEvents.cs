using System.Windows.Data;
using D23API.Base;

namespace MediaIntegration.Utils
{
    public static class FilterEvents
    {
        /// <summary>
        /// Фильтр: пропускает только не удаленные и не отсоединенные объекты
        /// </summary>
        public static void NotDeletedNotDetachedFilter(object sender, FilterEventArgs e)
        {
            e.Accepted = e.Item is IBaseModel model && model.NotDeletedNotDetached();
        }
    }
}
