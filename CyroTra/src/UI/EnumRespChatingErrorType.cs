/*
 * Classifies chat response errors: none, a service failure, or a needed re-login.
 */
namespace CyroTra.UI
{
    public enum EnumRespChatingErrorType
    {
        None = 0,
        ReasonFailed = 1,//服务失败
        ReLogin = 2,//需要重新登录
    }
}
