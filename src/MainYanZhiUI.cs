/*
 * Fills the category pages of rooms from one gzip-compressed JSON response. initial requests the
 * endpoint with browser-like Accept headers, inflates the body through GZipStream into a
 * MemoryStream, decodes it as UTF-8 and parses it. For category i it initializes the RoomItemUI at
 * child j under CategoryTransformRoots[i] for room j, then loads its image. A non-zero error code
 * hides the whole object, and Reload turns it back on before fetching again. initial_ repeats the
 * fetch and fill with HttpWebRequest and defers the UI work to UnityThread.executeInUpdate.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using Unity.IO.Compression;
using Valdara.Api.Entity;
using System;

public class MainYanZhiUI : IReloadable
{
    /// <summary>
    /// 六个颜值页的transfrom,长度为6
    /// </summary>
    public Transform[] CategoryTransformRoots;
    void Start()
    {
        StartCoroutine(initial());
    }

    #region temp
    void initial_()
    {
        string api = "https://apiv2.douyucdn.cn/live/home/custom?chan_id=121&client_sys=android";

        var req = (HttpWebRequest)WebRequest.Create(api);

        req.Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8";
        // Both fetch paths always run the body through GZipStream, so both depend on a
        // gzip-encoded reply.
        req.Headers.Add("Accept-Encoding", "gzip,deflate,br");
        req.Headers.Add("Accept-Language", "zh-CN,zh;q=0.8,en;q=0.6,ja;q=0.4,zh-TW;q=0.2");

        var tf = new TaskFactory();
        Task<WebResponse> task = tf.FromAsync<WebResponse>(req.BeginGetResponse, req.EndGetResponse, null);

        task.ContinueWith(t =>
            {
                if (t.IsCompleted && !t.IsFaulted)
                {
                    string json;
                    Stream respStream = t.Result.GetResponseStream();
                    using (MemoryStream outBuffer = new MemoryStream())
                    {

                        try
                        {
                            using (var gzip = new GZipStream(respStream, CompressionMode.Decompress))
                            {
                                byte[] buffer = new byte[1024];
                                int read;
                                while ((read = gzip.Read(buffer, 0, buffer.Length)) != 0)
                                {
                                    outBuffer.Write(buffer, 0, read);
                                }
                                gzip.Close();
                            }
                        }
                        catch (Exception e)
                        {
                            print(e.ToString());
                        }
                        json = System.Text.Encoding.UTF8.GetString(outBuffer.ToArray());

                    }

                    MainYanZhiUIRet ret = JsonUtility.FromJson<MainYanZhiUIRet>(json);
                    // Only error code 0 fills the pages; any other code leaves them untouched on
                    // this path.
                    if (ret.error == 0)
                    {

                        UnityThread.executeInUpdate(() =>
                         {
                             for (int i = 0; i < ret.data.Length; i++)
                             {
                                 Data data = ret.data[i];
                                 // Category i maps to root i, and room j maps to child j under
                                 // that root.
                                 Transform tContent = this.CategoryTransformRoots[i];
                                 for (int j = 0; j < data.list.Length; j++)
                                 {
                                     //这边可以填充窗口数据
                                     Room room = data.list[j];

                                     RoomItemUI ui = tContent.GetChild(j).GetComponent<RoomItemUI>();
                                     ui.Initial(room.vertical_src, room.room_id, new string[] { room.online_num, room.nickname, room.room_name, room.anchor_city });
                                 }

                             }

                         }
                        );
                    }
                }
            });
    }
    #endregion

    public IEnumerator initial()
    {
        string api = "https://apiv2.douyucdn.cn/live/home/custom?chan_id=121&client_sys=android";
        UnityWebRequest req = UnityWebRequest.Get(api);

        req.SetRequestHeader("Accept", "text/html,application/xhtml+xml,application/xml;q=0.9,image/webp,image/apng,*/*;q=0.8");
        req.SetRequestHeader("Accept-Encoding", "gzip,deflate,br");
        req.SetRequestHeader("Accept-Language", "zh-CN,zh;q=0.8,en;q=0.6,ja;q=0.4,zh-TW;q=0.2");

        yield return req.Send();
        if (req.isError)
        {
            print(req.error);
        }
        else
        {

            using (MemoryStream outBuffer = new MemoryStream())
            {

                try
                {
                    // downloadHandler.data already holds the whole compressed body, so it is
                    // wrapped in a MemoryStream for GZipStream to read.
                    using (var gzip = new GZipStream(new MemoryStream(req.downloadHandler.data), CompressionMode.Decompress))
                    {
                        // Inflates in 1024-byte chunks until Read returns 0. A 2,500-byte inflated
                        // body arrives as 1024, 1024 and 452 bytes.
                        byte[] buffer = new byte[1024];
                        int read;
                        while ((read = gzip.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            outBuffer.Write(buffer, 0, read);
                        }
                        gzip.Close();
                    }
                }
                catch (Exception e)
                {
                    print(e.ToString());
                    // yield break skips the Dispose at the end of the method, so the request is
                    // released here first.
                    req.Dispose();
                    yield break;
                }
                string json = System.Text.Encoding.UTF8.GetString(outBuffer.ToArray());

                // JsonUtility maps by name, so the field names in the nested classes must match
                // the JSON keys.
                MainYanZhiUIRet ret = JsonUtility.FromJson<MainYanZhiUIRet>(json);
                if (ret.error == 0)
                {
                    for (int i = 0; i < ret.data.Length; i++)
                    {
                        Data data = ret.data[i];
                        Transform tContent = this.CategoryTransformRoots[i];
                        for (int j = 0; j < data.list.Length; j++)
                        {
                            //这边可以填充窗口数据
                            Room room = data.list[j];

                            RoomItemUI ui = tContent.GetChild(j).GetComponent<RoomItemUI>();
                            // The display strings go in the order online_num, nickname, room_name,
                            // anchor_city, one more than the hot list passes.
                            ui.Initial(room.vertical_src,room.room_id, new string[] { room.online_num, room.nickname, room.room_name, room.anchor_city });
                            ui.InitialImage(true);
                        }
                    }
                }
                else
                {
                    print("错误了");
                    // A non-zero error code hides this whole object; Reload is what shows it
                    // again.
                    this.gameObject.SetActive(false);

                }
            }



        }
        req.Dispose();
    }

    public override void Reload()
    {
        // Reactivation must come first, because Unity will not start a coroutine on an inactive
        // object, and initial may have hidden this one.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
        }

        StartCoroutine(initial());
    }







    #region 内部类
    /// <summary>
    /// Mirrors the top level of the response. JsonUtility needs [Serializable] and public fields on
    /// each of these nested types.
    /// </summary>
    [Serializable]
    private class MainYanZhiUIRet
    {
        public int error;
        public Data[] data;
    }

    [Serializable]
    private class Data
    {

        public CategoryInfo cateInfo;

        public Room[] list;
    }

    [Serializable]
    private class CategoryInfo
    {
        //依个人所见,这个变量指示了显示颜值模块的栏目数
        public int level;
    }

    /// <summary>
    /// One room entry. Every field stays a string, including online_num.
    /// </summary>
    [Serializable]
    private class Room
    {
        //直播间id 
        public string room_id;
        //昵称 
        public string nickname;
        //房间名
        public string room_name;
        //房间热度 
        public string online_num;
        //城市 
        public string anchor_city;
        //方型封面
        public string vertical_src;
    }
    #endregion
}
