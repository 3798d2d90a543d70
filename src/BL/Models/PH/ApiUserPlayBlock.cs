/*
 * Pairs an API user id with a play block id; setting either raises no change notification.
 */
using CommonUtils.ModelProviders;

namespace MediaIntegration.BL.Models
{
    public class ApiUserPlayBlock : BaseModel
    {
        public int ApiUserId { get; set; }

        public int PlayBlockId { get; set; }
    }
}
