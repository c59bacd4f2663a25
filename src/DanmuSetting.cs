/*
 * Stores the two danmu display toggles in PlayerPrefs as 1 or 0 under the public keys. The room
 * scene reads those same keys to set the toggles' initial state.
 */
using UnityEngine;

/// <summary>
/// 弹幕显示设置
/// </summary>
public class DanmuSetting : MonoBehaviour
{
    public const string ShowFansPaiKey = "ShowFansPai", ShowUserInfoKey = "ShowUserInfo";

    /// <summary>
    /// 显示粉丝牌
    /// </summary>
    public void ShowFansPai(bool isOn)
    {
        PlayerPrefs.SetInt(ShowFansPaiKey, isOn ? 1 : 0);
    }

    /// <summary>
    /// 显示用户名和等级
    /// </summary>
    public void ShowUserInfo(bool isOn)
    {
        PlayerPrefs.SetInt(ShowUserInfoKey, isOn ? 1 : 0);
    }
}
