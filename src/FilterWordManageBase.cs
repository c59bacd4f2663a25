/*
 * One filter list panel per KeywordType. Start shows every stored filter of that type, and Add
 * saves the trimmed input as a new filter and shows it. The static IsVaild checks a value against
 * the database's current filters of a type and returns false when any filter matches.
 */
using SQLite4Unity3d;
using TMPro;
using UnityEngine;

/// <summary>
/// 一种类型的屏蔽列表面板（屏蔽词、屏蔽人、屏蔽等级）
/// </summary>
public class FilterWordManageBase : MonoBehaviour
{
    public KeywordTypeEnum KeywordType;
    public TMP_InputField InputField;
    public Transform ItemRoot;
    public GameObject KeywordItemPrefab;

    void Start()
    {
        foreach (var f in ValdaraDanmuDB.Instance.ds.GetFilters(KeywordType))
        {
            addItem(f);
        }
    }

    public void Add()
    {
        // Input is trimmed, so "  spam " is stored as "spam", and blank input adds nothing.
        var keyword = InputField.text.Trim();
        if (string.IsNullOrEmpty(keyword))
        {
            return;
        }
        var f = new Filter { KeywordType = KeywordType, Keyword = keyword };
        // The filter is saved to the database before its item is shown.
        ValdaraDanmuDB.Instance.ds.AddFilter(f);
        addItem(f);
        InputField.text = string.Empty;
    }

    void addItem(Filter f)
    {
        var item = Instantiate(KeywordItemPrefab);
        item.transform.SetParent(ItemRoot, false);
        item.GetComponent<KeywordItem>().Initial(f);
    }

    /// <summary>
    /// 每次都从数据库读取，删除关键词后立即生效
    /// </summary>
    public static bool IsVaild(KeywordTypeEnum type, string value)
    {
        foreach (var f in ValdaraDanmuDB.Instance.ds.GetFilters(type))
        {
            // Content filters match by substring, so "ab" blocks "xaby". The other types need
            // whole equality, so "5" does not match "15".
            if (type == KeywordTypeEnum.BanDMCtn ? value.Contains(f.Keyword) : value == f.Keyword)
            {
                return false;
            }
        }
        return true;
    }
}
