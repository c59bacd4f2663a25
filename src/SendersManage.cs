/// <summary>
/// 弹幕发送者管理
/// </summary>
public class SendersManage
{
    /// <summary>
    /// Created lazily on first access to Instance, without locking.
    /// </summary>
    static SendersManage instance;
    public static SendersManage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SendersManage();
            }
            return instance;
        }
    }

    /// <summary>
    /// 是否为当前登录发送弹幕的账号
    /// </summary>
    public bool IsSelf(int uid)
    {
        // Returns false whenever no DanMuSender exists.
        return DanMuSender.Instance != null && uid == DanMuSender.Instance.useridInt;
    }
}
