/*
 * Holds the persistent switch for auto-banning muted users and a message check that only tests the
 * message text through FilterWordManage.
 */
using Valdara.SDK.Messages;

/// <summary>
/// 通用屏蔽设置
/// </summary>
public static class FilterCommonManage
{
    /// <summary>
    /// 自动屏蔽被禁言的用户
    /// </summary>
    public static OnOffSwitchSetting AutoBanJinYanUser = OnOffSwitchSetting.GetInstance("AutoBanJinYanUser");

    public static bool IsVaild(ChatMessage msg)
    {
        return FilterWordManage.IsVaild(msg.txt);
    }
}
