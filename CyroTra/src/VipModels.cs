/*
 * JSON models for VIP status and purchase. Plan lists arrive as VipPlanInfoModel items. A prepay
 * request names a plan and carries a timestamp, nonce, signature and client details, and its
 * response holds a unique_id, plan details and a payment QR code. The same unique_id key appears
 * in the pay-result and accelerate-right models. The types hold values only: timestamps, nonces
 * and signatures are not computed here.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyroTra
{


    public class RespVipInfoModel : JsonOperationModelBase<RespVipInfoModel>
    {
        [JsonProperty("is_vip")] public bool IsVip { get; set; }

        [JsonProperty("expiration_time")] public long ExpirationTime { get; set; }

        /// <summary>
        /// Sent as its own flag; nothing here compares it with ExpirationTime.
        /// </summary>
        [JsonProperty("is_expired")] public bool IsExpired { get; set; }
    }



    /// <summary>
    /// Same keys and types as VipPlanInfoModel, so either can read the other's JSON.
    /// </summary>
    public class UserVipPlanInfoModel : JsonOperationModelBase<UserVipPlanInfoModel>
    {
        [JsonProperty("plan_id")] public int PlanID { get; set; }

        [JsonProperty("plan_name")] public string PlanName { get; set; }

        [JsonProperty("price")] public double Price { get; set; }

        [JsonProperty("valid_days")] public int ValidDays { get; set; }

        [JsonProperty("description")] public string Description { get; set; }

        [JsonProperty("introduce")] public string Introduce { get; set; }
    }

    public class VipPlanInfoModel : JsonOperationModelBase<VipPlanInfoModel>
    {
        [JsonProperty("plan_id")] public int PlanID { get; set; }

        [JsonProperty("plan_name")] public string PlanName { get; set; }

        [JsonProperty("price")] public double Price { get; set; }

        [JsonProperty("valid_days")] public int ValidDays { get; set; }

        [JsonProperty("description")] public string Description { get; set; }

        [JsonProperty("introduce")] public string Introduce { get; set; }
    }

    public class RespVipPlanInfoModel : JsonOperationModelBase<RespVipPlanInfoModel>
    {
        [JsonProperty("vip_plans")] public List<VipPlanInfoModel> VipPlanInfoList { get; set; }

    }


    public class ClientInfoModel
    {
        [JsonProperty("client_version")] public string ClientVersion { get; set; }

        [JsonProperty("client_host")] public string ClientHost { get; set; }

        [JsonProperty("client_identify_id")] public string ClientIdentifyId { get; set; }
    }

    public class ReqPrepayModel : JsonOperationModelBase<ReqPrepayModel>
    {
        /// <summary>
        /// A string here, while the responses carry plan_id as an int, so it serializes as a quoted
        /// value.
        /// </summary>
        [JsonProperty("plan_id")] public string PlanId { get; set; }

        [JsonProperty("timestamp")] public long Timestamp { get; set; }

        [JsonProperty("nonce")] public string Nonce { get; set; }

        [JsonProperty("signature")] public string Signature { get; set; }

        /// <summary>
        /// A nested ClientInfoModel, which has no base type and is serialized as part of this
        /// object.
        /// </summary>
        [JsonProperty("client_info")] public ClientInfoModel ClientInfo { get; set; }
    }

    public class RespPrepayModel : JsonOperationModelBase<RespPrepayModel>
    {
        [JsonProperty("unique_id")] public string UniqueId { get; set; }

        [JsonProperty("plan_id")] public int PlanId { get; set; }

        [JsonProperty("plan_name")] public string PlanName { get; set; }

        /// <summary>
        /// A float holds about seven significant digits, against double in the plan models.
        /// </summary>
        [JsonProperty("plan_price")] public float PlanPrice { get; set; }

        [JsonProperty("plan_description")] public string PlanDescription { get; set; }

        [JsonProperty("nonce")] public string Nonce { get; set; }

        [JsonProperty("pay_qr_code")] public string PayQrCode { get; set; }

    }

    public class ReqPayResultModel : JsonOperationModelBase<ReqPayResultModel>
    {
        /// <summary>
        /// Serialized under ts, not timestamp as in ReqPrepayModel.
        /// </summary>
        [JsonProperty("ts")] public long Timestamp { get; set; }

        [JsonProperty("unique_id")] public string UniqueId { get; set; }

    }

    public class RespPayResultModel : JsonOperationModelBase<RespPayResultModel>
    {
        [JsonProperty("unique_id")] public string UniqueId { get; set; }

        [JsonProperty("plan_id")] public int PlanId { get; set; }

        /// <summary>
        /// Kept as a raw int; its codes are not defined here.
        /// </summary>
        [JsonProperty("pay_status")] public int PayStatus { get; set; }

        /// <summary>
        /// Non-nullable, so a JSON null under pay_time makes Json.NET throw instead of leaving a
        /// default.
        /// </summary>
        [JsonProperty("pay_time")] public System.DateTime PayTime { get; set; }

        [JsonProperty("pay_amount")] public float PayAmount { get; set; }  // 支付金额

        [JsonProperty("pay_description")] public string PayDescription { get; set; }
    }


    /// <summary>
    /// Joins the ts and unique_id pair of ReqPayResultModel with plan fields typed as in
    /// RespPrepayModel.
    /// </summary>
    public class ReqCloudApiKeyAccelerateRightModel : JsonOperationModelBase<ReqCloudApiKeyAccelerateRightModel>
    {
        [JsonProperty("ts")] public long Timestamp { get; set; }

        [JsonProperty("unique_id")] public string UniqueId { get; set; }

        [JsonProperty("plan_id")] public int PlanId { get; set; }
        [JsonProperty("plan_name")] public string PlanName { get; set; }
        [JsonProperty("plan_price")] public float PlanPrice { get; set; }
    }
}
