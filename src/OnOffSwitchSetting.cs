/*
 * On/off settings backed by PlayerPrefs, with one shared instance per key from GetInstance. Each
 * instance reads its key once when created and keeps the value in memory; setting IsOn updates
 * memory and PlayerPrefs together. The implicit bool conversion lets an instance be used directly
 * as a condition.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 开关设置，保存在PlayerPrefs中（1开 0关，默认关），每个key一个实例
/// </summary>
public class OnOffSwitchSetting
{
    static readonly Dictionary<string, OnOffSwitchSetting> instances = new Dictionary<string, OnOffSwitchSetting>();

    public static OnOffSwitchSetting GetInstance(string key)
    {
        // The lock makes concurrent callers with the same key receive one shared instance.
        lock (instances)
        {
            OnOffSwitchSetting s;
            if (!instances.TryGetValue(key, out s))
            {
                s = new OnOffSwitchSetting(key);
                instances.Add(key, s);
            }
            return s;
        }
    }

    readonly string key;
    bool isOn;

    OnOffSwitchSetting(string key)
    {
        this.key = key;
        // The value is read only here, so a change made to PlayerPrefs by other code later is not
        // seen through this instance.
        isOn = PlayerPrefs.GetInt(key, 0) == 1;
    }

    /// <summary>
    /// 读取的是内存中的值，网络线程也可以读
    /// </summary>
    public bool IsOn
    {
        get { return isOn; }
        set
        {
            isOn = value;
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }
    }

    public void Switch(bool isOn)
    {
        IsOn = isOn;
    }

    /// <summary>
    /// This lets code write if (FilterCommonManage.AutoBanJinYanUser) directly.
    /// </summary>
    public static implicit operator bool(OnOffSwitchSetting s)
    {
        return s.IsOn;
    }
}
