/*
 * The tag bar of the category page. Clear removes every tag, AddTag instantiates a CategoryItem
 * for a name and URL, and ClickCategory underlines the chosen tag and hands its full URL to the
 * WebPageLoader.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// 分类页的标签栏,点击标签加载该标签的房间
/// </summary>
public class TagUI : MonoBehaviour
{
    public GameObject TagPrefab;
    public WebPageLoader Loader;

    public void Clear()
    {
        // Children are visited from last to first. Destroy takes effect at the end of the frame,
        // so the old tags remain children until then.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }

    public void AddTag(string name, string url)
    {
        GameObject go = Instantiate(TagPrefab);
        go.transform.SetParent(transform, false);
        go.GetComponent<CategoryItemUI>().Initial(name, url);
    }

    /// <summary>
    /// 选中的标签加下划线,其余恢复
    /// </summary>
    public void SetClickStyle(Transform t)
    {
        foreach (Transform child in transform)
        {
            // Every child must carry a CategoryItemUI, or GetComponent returns null and the Name
            // access throws.
            child.GetComponent<CategoryItemUI>().Name.fontStyle = child == t ? FontStyles.Underline : FontStyles.Normal;
        }
    }

    /// <summary>
    /// 由CategoryItemUI的SendMessageUpwards调用
    /// </summary>
    public void ClickCategory(CategoryItemUI item)
    {
        SetClickStyle(item.transform);
        // item.url is treated as a path and appended to the site's base address before it is
        // passed to the loader.
        Loader.TagClick("https://www.valdara.com" + item.url);
    }
}
