namespace CyroTra
{
    /// <summary>
    /// 服务器响应码
    /// </summary>
    public enum ServerResponse
    {
        OK = 0
    }
}
