/*
 * Shows a message on a panel for a set number of seconds, using the single instance set in Awake.
 * ShowBanUserTips builds a ban notice and keeps it up for four seconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// 提示信息，显示一段时间后自动隐藏
/// </summary>
public class TipsManage : MonoBehaviour
{
    public static TipsManage Instance;

    public GameObject TipsPanel;
    public TextMeshProUGUI TipsText;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Only returns an enumerator, so nothing is shown until a MonoBehaviour runs it with
    /// StartCoroutine.
    /// </summary>
    public IEnumerator ShowTipsMsg(string msg, float seconds)
    {
        TipsPanel.SetActive(true);
        TipsText.text = msg;
        yield return new WaitForSeconds(seconds);
        TipsPanel.SetActive(false);
    }

    /// <summary>
    /// sn 禁言了 nn，nn 已被加入屏蔽人列表
    /// </summary>
    public IEnumerator ShowBanUserTips(string nn, string sn)
    {
        return ShowTipsMsg(string.Format("{0} 禁言了 {1}，{1} 已加入屏蔽人列表", sn, nn), 4);
    }
}
