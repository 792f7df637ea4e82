using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra
{
    /// <summary>
    /// The signed-in user as the service reports it (UserManager.MyUsrInfo).
    /// </summary>
    public class RespUserInfoModel : JsonOperationModelBase<RespUserInfoModel>
    {
        /// <summary>
        /// The user number shown in the personal center.
        /// </summary>
        [JsonProperty("uid_show")] public long UidShow { get; set; }
    }

    /// <summary>
    /// One VIP right of the user (UserManager.GetCloudAPIKEYAccelerateInfo). Status and RightId
    /// are read by name or number from the service.
    /// </summary>
    public class RespVipRightInfoModel : JsonOperationModelBase<RespVipRightInfoModel>
    {
        [JsonProperty("right_id")] public EnumVIPRightsID RightId { get; set; }

        [JsonProperty("right_name")] public string RightName { get; set; } = "";

        [JsonProperty("status")] public EnumVipRightStatus Status { get; set; } = EnumVipRightStatus.UnActive;

        /// <summary>
        /// Timestamp, shown through Common.ConvertTSToDateTime.
        /// </summary>
        [JsonProperty("expiration_time")] public long ExpirationTime { get; set; }

        /// <summary>
        /// Cloud models the right speeds up (UpdateCloudAPIKEYValidModels).
        /// </summary>
        [JsonProperty("valid_models")] public List<string> ValidModels { get; set; } = new List<string>();
    }
}
