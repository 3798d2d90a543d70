/*
 * Prepares players for saving by skipping the Player.Empty placeholder and setting IsBase only on
 * the player whose Id matches the chosen base.
 */
using System.Collections.Generic;

using D23API.Base;

namespace MediaIntegration.BL.Models
{
  public static class PlayerExtensions
  {
    public static IEnumerable<Player> MapBasePlayerWithModelState(this IEnumerable<Player> players, IBaseModel new_base)
    {
      foreach (var external_player in players)
      {
        if (ReferenceEquals(external_player, Player.Empty))
        {
          continue;
        }

        var oldBase = external_player.IsBase;
        // Runs lazily when enumerated, and a null new_base leaves every player not base. For
        // example, an old base with Id 4 and a new base with Id 7 mark both players Modified.
        external_player.IsBase = external_player.Id == new_base?.Id;

        if (oldBase != external_player.IsBase)
        {
          external_player.SetModelState(ModelStateEnum.Modified, notify: false);
        }

        yield return external_player;
      }
    }
  }
}
