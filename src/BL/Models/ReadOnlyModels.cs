using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
  /// <summary>
  /// Пользователи
  /// </summary>
  public class User : BaseNamedModel
  {
    public string Login { get; set; }
    /// <summary>
    /// Login "op1" with Name "Operator" gives "op1 (Operator)".
    /// </summary>
    public string LoginWithName => $"{Login} ({Name})";
  }

  /// <summary>
  /// Расписания вещания
  /// </summary>
  public class Schedule : BaseNamedModel
  {

  }

  /// <summary>
  /// Тарифные сетки
  /// </summary>
  public class TariffScale : BaseNamedModel
  {

  }
}
