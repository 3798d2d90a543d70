/*
 * Holds an API user's media plan permissions as MediaPlanPermission values combined with bitwise
 * OR, serialized to JSON with camel-case names. The status map holds one such value for each
 * MediaPlanStatus, and Default supplies the starting set.
 */
using System.Collections.Generic;

using MediaIntegration.BL.Models.Enums;

using Newtonsoft.Json;

namespace MediaIntegration.BL.Models.Permissions
{
  /// <summary>
  /// OptIn means only members marked JsonProperty are written, so Default and the private combined
  /// value stay out of the JSON.
  /// </summary>
  [JsonObject(MemberSerialization.OptIn)]
  public class Permissions
  {
    /// <summary>
    /// Recomputed on each access, and combines all seven values used in this class.
    /// </summary>
    private static MediaPlanPermission AllMediaPlanPermissions => MediaPlanPermission.New | MediaPlanPermission.Agreed | MediaPlanPermission.Reserved
                                                                  | MediaPlanPermission.Approved | MediaPlanPermission.OnAir | MediaPlanPermission.Blocked | MediaPlanPermission.Closed;

    /// <summary>
    /// Each access returns a new instance, so callers may change it freely. Creating excludes
    /// Blocked and Closed, and spot changes exclude Closed. Plan changes and every status entry
    /// allow all seven values.
    /// </summary>
    [JsonIgnore]
    public static Permissions Default => new Permissions
    {
      CreateMediaPlan = MediaPlanPermission.New | MediaPlanPermission.Agreed | MediaPlanPermission.Reserved | MediaPlanPermission.Approved | MediaPlanPermission.OnAir,
      ModifyMediaPlan = AllMediaPlanPermissions,
      ModifyMediaPlanSpots = MediaPlanPermission.New | MediaPlanPermission.Agreed | MediaPlanPermission.Reserved | MediaPlanPermission.Approved | MediaPlanPermission.OnAir | MediaPlanPermission.Blocked,
      ChangeMediaPlanStatusMap = new Dictionary<MediaPlanStatus, MediaPlanPermission>
      {
        [MediaPlanStatus.New] = AllMediaPlanPermissions,
        [MediaPlanStatus.Agreed] = AllMediaPlanPermissions,
        [MediaPlanStatus.Reserved] = AllMediaPlanPermissions,
        [MediaPlanStatus.Approved] = AllMediaPlanPermissions,
        [MediaPlanStatus.OnAir] = AllMediaPlanPermissions,
        [MediaPlanStatus.Blocked] = AllMediaPlanPermissions,
        [MediaPlanStatus.Closed] = AllMediaPlanPermissions,
      }
    };

    [JsonProperty(PropertyName = "createMediaPlan")]
    public MediaPlanPermission CreateMediaPlan { get; set; }

    [JsonProperty(PropertyName = "modifyMediaPlan")]
    public MediaPlanPermission ModifyMediaPlan { get; set; }

    [JsonProperty(PropertyName = "modifyMediaPlanSpots")]
    public MediaPlanPermission ModifyMediaPlanSpots { get; set; }

    [JsonProperty(PropertyName = "changeMediaPlanStatusMap")]
    public Dictionary<MediaPlanStatus, MediaPlanPermission> ChangeMediaPlanStatusMap { get; set; }
  }
}
