/*
 * Describes an external player linked to an API user; DisplayName joins ExtPlayerId and Name, and
 * Empty is a shared placeholder entry with Id -1.
 */
using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
  /// <summary>
  /// Плеер
  /// </summary>
  public class Player : BaseNamedModel
  {
    public int? ApiUserId { get; set; }
    public string ExtPlayerId { get; set; }
    public bool IsBase { get; set; }
    public bool IsInternetStreamMode { get; set; }
    public string DisplayName => $"{ExtPlayerId} — {Name}";

    public static Player Empty = new Player
    {
      Id = -1,
      ExtPlayerId = string.Empty,
      Name = string.Empty
    };
  }
}
