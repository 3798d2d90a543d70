using System.Collections.Generic;

using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
  /// <summary>
  /// Несетевая или Сетевая площадка
  /// </summary>
  public class Network : BaseNamedModel
  {
    /// <summary>
    /// Both collections start empty, so callers never need null checks before adding.
    /// </summary>
    public Network()
    {
      Schedules = new HashSet<Schedule>();
      TariffScales = new HashSet<TariffScale>();
    }

    /// <summary>
    /// Расписания
    /// </summary>
    public ICollection<Schedule> Schedules { get; set; }

    /// <summary>
    /// Тарифные сетки
    /// </summary>
    public ICollection<TariffScale> TariffScales { get; set; }
  }
}
