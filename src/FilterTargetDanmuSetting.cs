/*
 * A panel for acting on one selected danmu. Initial stores the message and shows its sender and
 * text; each button then acts on that stored message and hides the panel. AddFilterUser stores a
 * sender name as a BanUserName filter in the database, at most once per name.
 */
using System.Linq;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using Valdara.SDK.Messages;

/// <summary>
/// 长按弹幕后弹出的面板：屏蔽此人、举报、拉黑
/// </summary>
public class FilterTargetDanmuSetting : MonoBehaviour
{
    public static FilterTargetDanmuSetting Instance;

    public TextMeshProUGUI UserName, Content;

    ChatMessage msg;

    void Awake()
    {
        Instance = this;
        // Instance is set before the panel hides itself, so other code can still reach it and call
        // Initial while it is inactive.
        gameObject.SetActive(false);
    }

    public void Initial(ChatMessage msg)
    {
        this.msg = msg;
        UserName.text = msg.nn;
        Content.text = msg.txt;
    }

    public void FilterUser()
    {
        // The tip differs depending on whether the name was newly added or was already in the
        // list.
        var tips = AddFilterUser(msg.nn) ? "已将 " + msg.nn + " 加入屏蔽人列表" : msg.nn + " 已在屏蔽人列表中";
        // 面板隐藏后自身的协程会停止，所以在TipsManage上启动
        TipsManage.Instance.StartCoroutine(TipsManage.Instance.ShowTipsMsg(tips, 3));
        Close();
    }

    public void JuBao()
    {
        DanMuSender.Instance.DanmuJuBao(msg);
        Close();
    }

    public void BlackUser()
    {
        // 24*60*60 = 86400 is passed as the duration.
        DanMuSender.Instance.BlackUser(msg, 24 * 60 * 60);
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 加入屏蔽人列表，返回值为是否新加入（网络线程也会调用，这里只访问数据库）
    /// </summary>
    public static bool AddFilterUser(string nn)
    {
        var ds = ValdaraDanmuDB.Instance.ds;
        // Matching is exact string equality against the stored names, so a name already present is
        // not added again.
        if (ds.GetFilters(KeywordTypeEnum.BanUserName).Any(f => f.Keyword == nn))
        {
            return false;
        }
        ds.AddFilter(new Filter { KeywordType = KeywordTypeEnum.BanUserName, Keyword = nn });
        return true;
    }
}
