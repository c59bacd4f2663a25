/*
 * Builds the category tag list at startup and routes a clicked category to page loading and
 * history. Start pairs each display name with a relative path, creates one tag prefab per pair
 * under this object, and gives each tag an absolute URL with an ajax query flag so the tag fetches
 * its own items. ClickCategory takes an item from those tags, refreshes the top UI, asks the
 * loader to load the item's page, then records it in history.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.Networking;

public class CategoryTagLoader : MonoBehaviour
{
    public GameObject CategoryTagPrefab;
    public WebPageLoader Loader;
    public HistoryLookCategoryUI History;

    public UITop UIToper;

    void Start()
    {
        List<System.Tuple<string, string>> categories = new List<System.Tuple<string, string>>();
        categories.Add(System.Tuple.Create("热门游戏", "/directory/index/game"));
        categories.Add(System.Tuple.Create("电脑游戏", "/directory/index/PCgame"));
        categories.Add(System.Tuple.Create("王者荣耀", "/directory/index/wzry"));
        categories.Add(System.Tuple.Create("客厅游戏", "/directory/index/ktyx"));
        categories.Add(System.Tuple.Create("手机游戏", "/directory/index/sjyx"));
        categories.Add(System.Tuple.Create("娱乐", "/directory/index/yl"));
        categories.Add(System.Tuple.Create("颜值", "/directory/index/yz"));
        categories.Add(System.Tuple.Create("科技", "/directory/index/kj"));
        categories.Add(System.Tuple.Create("文娱课堂", "/directory/index/wykt"));
        categories.Add(System.Tuple.Create("正能量", "/directory/index/znl"));

        foreach (System.Tuple<string,string> p in categories)
        {
            GameObject obj = Instantiate(CategoryTagPrefab);
            obj.GetComponent<CategoryTagUI>().Initial(p.Item1, "https://www.valdara.com" + p.Item2 + "?isAjax=1");
            // Passing false keeps the prefab's local layout rather than its world position.
            obj.transform.SetParent(transform, false);
        }
    }

    public void ClickCategory(CategoryItemUI item)
    {
        UIToper.ReShowUnderUI();
        // SendMessage calls LoadUpersAndTags by name, so renaming that method breaks this call
        // without a compile error.
        Loader.SendMessage("LoadUpersAndTags", "https://www.valdara.com" + item.url);
        History.AddCategory(item.CategoryName, item.url, true);
    }

}
