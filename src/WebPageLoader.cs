/*
 * Fills a grid with pooled RoomItemUI entries taken from a web listing. LoadCategoryRoomsAndTags
 * and LoadUpersAndTags are coroutines the caller must start. Each one fetches an HTML page, builds
 * the tag bar from regex captures and parses every room entry in the page's live-list block.
 * LoadCategoryRoomsAJAX and TagClick fetch JSON and rebuild only the rooms, leaving the tags in
 * place. Every route fires Reload, returns the current children to the pool, fires UperLoaded once
 * per item with its index and the total, and then fires UperAllLoaded after the end of the frame.
 * Start must have run first, so that the pool is set.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Key that Start uses to pick this loader's pool from ObjectsPool.Instance.
/// </summary>
public enum ObjectsPoolContentTypeEnum
{
    RoomItemUI
}

public class WebPageLoader : MonoBehaviour
{
    /// <summary>
    /// Fired once per item with the item, its zero-based index and the total count for this load.
    /// </summary>
    [System.Serializable]
    public class ItemLoadEvent : UnityEvent<RoomItemUI, int,int> { }

    public GridLayoutGroup Grid;
    public ObjectsPoolContentTypeEnum PoolType;
    public TagUI TagUIManage;

    public ItemLoadEvent UperLoaded;
    public UnityEvent UperAllLoaded;
    public UnityEvent Reload;

    /// <summary>
    /// Set in Start, and every load takes its items from it, so no load may run before Start.
    /// </summary>
    ObjectsPool pool;

    /// <summary>
    /// Singleline lets . span newlines. Groups 1 and 2 repeat once per tag li, so their Captures
    /// are parallel lists of tag urls and list types. Group 3 greedily takes the live-list ul
    /// contents up to the last &lt;/ul&gt;.
    /// </summary>
    Regex regexGetCategoryTagsAndLiveList = new Regex("<div class=\"tag_list\">\\s+<ul>(?:\\s+<li>\\s+<a.*?data-href=\"([^\"]+)\".*?data-live-list-type=\"([^\"]+)\".*?</li>)+.*?<ul id=\"live-list-contentbox[^>]+>(.*)</ul>", RegexOptions.Singleline);
    /// <summary>
    /// Matched once per room li: group 1 is data-rid, 2 is the data-original image, 3 is the h3
    /// text, 4 is the dy-name text, 5 is the dy-num text, and 6 and 7 repeat for each label's url
    /// and name.
    /// </summary>
    Regex regexGetUpers = new Regex(@"<li.*?data-rid='([^']+)'.*?data-original=""([^""]+)"".*?<h3[^>]+>([^<]+)</h3>.*?dy-name[^>]+>([^<]+)</span>.*?dy-num[^>]+>([^<]+).*?(?:<span.*?data-url=""([^""]+)"">([^<]+)</span>\s+)*", RegexOptions.Singleline);
    /// <summary>
    /// Same shape as the category regex, but group 1 captures each tag's list type and group 2 its
    /// data-rk value.
    /// </summary>
    Regex regexGetUperTagsAndLiveList = new Regex("<div class=\"tag_list\">\\s+<ul>(?:\\s+<li>\\s+<a.*?data-live-list-type=\"([^\"]+)\".*?data-rk=\"([^\"]+)\".*?</li>)+.*?<ul id=\"live-list-contentbox[^>]+>(.*)</ul>", RegexOptions.Singleline);
    private void Start()
    {
        pool = ObjectsPool.Instance[PoolType];
    }

    /// <summary>
    /// For example, a url containing /directory/game/yz gets taller 255x400 cells, and any other
    /// url gets 255x255.
    /// </summary>
    void setCellSize(string url) {
        if (url.Contains("/directory/game/yz"))
        {
            Grid.cellSize = new Vector2(255, 400);
        }
        else {
            Grid.cellSize = new Vector2(255, 255);
        }
    }

    /// <summary>
    /// 获取html
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public IEnumerator LoadCategoryRoomsAndTags(string url)
    {
        print("LoadCategoryRoomsAndTags : " + url);
        setCellSize(url);
        Reload.Invoke();
        // Counting down keeps the lower child indices valid even if BackToPool detaches the child;
        // every child must carry a RoomItemUI.
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).GetComponent<RoomItemUI>().BackToPool();
        }
        TagUIManage.Clear();
        UnityWebRequest req = UnityWebRequest.Get(url);
        // Suspends the coroutine until the request finishes.
        yield return req.Send();
        // On error the old items are already gone and only the error is logged; UperAllLoaded does
        // not fire.
        if (req.isError)
            print(req.error);
        else
        {
            string html = req.downloadHandler.text;
            // If nothing matches, every group is empty, so no tags or rooms are added, but
            // UperAllLoaded still fires.
            Match tagsAndLiveList = regexGetCategoryTagsAndLiveList.Match(html);

            // The i-th url and the i-th name come from the same li repetition, so their counts
            // match.
            var tagUrls = tagsAndLiveList.Groups[1].Captures;
            var tagNames = tagsAndLiveList.Groups[2].Captures;
            for (int i = 0; i < tagNames.Count; i++)
            {
                var tagName = tagNames[i];
                var tagUrl = tagUrls[i];
                TagUIManage.AddTag(tagName.Value, tagUrl.Value);
                if (i == 0)
                {
                    // Only the first tag, as TagUIManage's first child, gets the clicked style.
                    TagUIManage.SetClickStyle(TagUIManage.transform.GetChild(0));
                }
            }

            string liveList = tagsAndLiveList.Groups[3].Value;
            MatchCollection upers = regexGetUpers.Matches(liveList);
            int index = 0;
            // The total is taken before the loop, so each UperLoaded call knows how many items
            // will follow.
            int count = upers.Count;
            foreach (Match m in upers)
            {
                string rid = m.Groups[1].Value;
                string pic = m.Groups[2].Value;
                string roomName = m.Groups[3].Value.Trim();
                string uperName = m.Groups[4].Value;
                string num = m.Groups[5].Value;
                CaptureCollection labelsUrl = m.Groups[6].Captures;
                CaptureCollection labelNames = m.Groups[7].Captures;
                GameObject go = pool.Take();
                go.SetActive(true);
                // worldPositionStays false makes the item take the grid's local layout instead of
                // keeping its world position.
                go.transform.SetParent(transform,false);
                var item = go.GetComponent<RoomItemUI>();
                item.imgManage.Img.gameObject.tag = "batchImg";
                // The display strings are passed in the order count, name, room name; only the
                // room name is trimmed.
                item.Initial(pic, rid, new string[] { num, uperName, roomName });
                UperLoaded.Invoke(item, index, count);
                index++;
            }
            // UperAllLoaded fires at the end of the frame, after every UperLoaded.
            yield return new WaitForEndOfFrame();
            UperAllLoaded.Invoke();
        }
        // Dispose runs on both the error path and the success path.
        req.Dispose();
    }


    /// <summary>
    /// The JSON route leaves the tag bar alone and rebuilds only the room items.
    /// </summary>
    IEnumerator loadCategoryRoomsAJAX(string url)
    {
        Reload.Invoke();
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).GetComponent<RoomItemUI>().BackToPool();
        }
        UnityWebRequest req = UnityWebRequest.Get(url);
        yield return req.Send();
        if (req.isError)
            print(req.error);
        else
        {
            string json = req.downloadHandler.text;
            // JsonUtility matches fields by name, so the field names in GetTagRoomsRet must equal
            // the JSON keys.
            GetTagRoomsRet roomsRet = JsonUtility.FromJson<GetTagRoomsRet>(json);
            int count = roomsRet.data.rl.Length;
            for (int i = 0; i < roomsRet.data.rl.Length; i++)
            {
                int rid = roomsRet.data.rl[i].rid;
                string rs1 = roomsRet.data.rl[i].rs1;
                string rn = roomsRet.data.rl[i].rn;
                string nickname = roomsRet.data.rl[i].nn;
                int num = roomsRet.data.rl[i].ol;
                GameObject go = pool.Take();
                go.SetActive(true);
                go.transform.SetParent(transform,false);
                var item = go.GetComponent<RoomItemUI>();
                item.imgManage.Img.gameObject.tag = "batchImg";
                // The numeric rid and ol become strings so the items are set up the same way as on
                // the HTML routes.
                item.Initial(rs1, rid.ToString(), new string[] { num.ToString(), nickname, rn });
                UperLoaded.Invoke(item, i,count);
            }
            yield return new WaitForEndOfFrame();
            UperAllLoaded.Invoke();
        }
        req.Dispose();
    }

    /// <summary>
    /// 标签点击后加载内容，返回json
    /// </summary>
    /// <param name="url"></param>
    public void LoadCategoryRoomsAJAX(string url) {
        setCellSize(url);
        StartCoroutine(loadCategoryRoomsAJAX(url));
    }

    /// <summary>
    /// Unlike LoadCategoryRoomsAJAX, this keeps the cell size from the previous load.
    /// </summary>
    public void TagClick(string url)
    {
        StartCoroutine(loadCategoryRoomsAJAX(url));
    }


    public IEnumerator LoadUpersAndTags(string url)
    {
        setCellSize(url);
        Reload.Invoke();
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            transform.GetChild(i).GetComponent<RoomItemUI>().BackToPool();
        }
        TagUIManage.Clear();
        UnityWebRequest req = UnityWebRequest.Get(url);
        yield return req.Send();
        if (req.isError)
            print(req.error);
        else
        {
            string html = req.downloadHandler.text;
            Match tagsAndLiveList = regexGetUperTagsAndLiveList.Match(html);
            var tagNames = tagsAndLiveList.Groups[1].Captures;
            var rkValues = tagsAndLiveList.Groups[2].Captures;
            for (int i = 0; i < tagNames.Count; i++)
            {
                var tagName = tagNames[i];
                var rk = rkValues[i];
                // For example, a captured rk of 5 gives the tag url /gapi/rkc/directory/5/1.
                TagUIManage.AddTag(tagName.Value, string.Format("/gapi/rkc/directory/{0}/1",rk.Value));
                if (i == 0)
                {
                    TagUIManage.SetClickStyle(TagUIManage.transform.GetChild(0));
                }
            }

            string liveList = tagsAndLiveList.Groups[3].Value;
            MatchCollection upers = regexGetUpers.Matches(liveList);
            int index = 0;
            int count = upers.Count;
            foreach (Match m in upers)
            {
                string rid = m.Groups[1].Value;
                string pic = m.Groups[2].Value;
                string roomName = m.Groups[3].Value.Trim();
                string uperName = m.Groups[4].Value;
                string num = m.Groups[5].Value;
                CaptureCollection labelsUrl = m.Groups[6].Captures;
                CaptureCollection labelNames = m.Groups[7].Captures;
                GameObject go = pool.Take();
                go.SetActive(true);
                go.transform.SetParent(transform, false);
                var item = go.GetComponent<RoomItemUI>();
                item.imgManage.Img.gameObject.tag = "batchImg";
                item.Initial(pic, rid, new string[] { num, uperName, roomName });
                UperLoaded.Invoke(item, index, count);
                index++;
            }
            yield return new WaitForEndOfFrame();
            UperAllLoaded.Invoke();
        }
        req.Dispose();
    }

    /// <summary>
    /// Mirrors the JSON reply; each nested class needs Serializable for JsonUtility to fill it.
    /// </summary>
    [System.Serializable]
    public class GetTagRoomsRet
    {
        public int code;
        public string msg;
        public Data data;
        [System.Serializable]
        public class Data
        {
            /// <summary>
            /// For each rl entry, rs1 is passed as the image, rid as the id, and ol, nn and rn as
            /// the display strings.
            /// </summary>
            public Rl[] rl;
            [System.Serializable]
            public class Rl
            {
                public string nn;
                public int rid;
                public string rs1;
                public string rn;
                public int ol;
                public Utag[] utag;
                [System.Serializable]
                public class Utag
                {
                    public int id;
                    public string name;
                }
            }
        }
    }
}
