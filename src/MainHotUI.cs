/*
 * Fills the hot-room list. initial requests the URL from ValdaRaUIAPI.MainHotUrl, parses the JSON
 * with JsonUtility, and passes each room entry to the RoomItemUI on the child with the same index,
 * then asks that item to load its image. Start runs this once and Reload runs it again. initial_
 * does the same fetch through HttpWebRequest on a task and hands the filling step to
 * UnityThread.executeInUpdate, without the image step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;
using System.IO;
using Valdara.Api.Entity;
/// <summary>
/// 主页热门界面,其所属的所有房间的tag都应该为batchImgReady
/// </summary>
public class MainHotUI : IReloadable
{
    void Start()
    {

        StartCoroutine(initial());
    }


    #region temp
    void initial_()
    {
        // Takes the tick count since the Unix epoch and divides it by 10,000,000 ticks per second,
        // giving the whole seconds sent as the time parameter.
        long epoch = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
        string api = "https://capi.douyucdn.cn/api/v1/getbigDataRoom?aid=android1&client_sys=android&time="+epoch.ToString()+"&token=YOUR_TOKEN&auth=YOUR_AUTH";

        var req = (HttpWebRequest)WebRequest.Create(api);
        var tf = new TaskFactory();
        Task<WebResponse> task = tf.FromAsync<WebResponse>(req.BeginGetResponse, req.EndGetResponse, null);
        task.ContinueWith(t =>
         {
             if (t.IsCompleted && !t.IsFaulted)
             {
                 using (var rp = new StreamReader(t.Result.GetResponseStream()))
                 {
                     string json = rp.ReadToEnd();
                     MainHotUIRet ret = JsonUtility.FromJson<MainHotUIRet>(json);
                     // The ContinueWith callback is not tied to Unity's main thread, so the
                     // transform work is handed to UnityThread.executeInUpdate.
                     UnityThread.executeInUpdate(() =>
                     {
                         var tContent = this.transform;
                         for (int j = 0; j < ret.data.Length; j++)
                         {
                             Data data = ret.data[j];

                             RoomItemUI room = tContent.GetChild(j).GetComponent<RoomItemUI>();
                             room.Initial(data.room_src, data.room_id,new string[] { data.online,data.nickname, data.room_name });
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
        string api = ValdaRaUIAPI.MainHotUrl();

        UnityWebRequest req = UnityWebRequest.Get(api);
        yield return req.Send();
        // On a request error only the message is printed, and the list keeps its previous
        // contents.
        if (req.isError)
        {
            print(req.error);
        }
        else
        {
            string json = req.downloadHandler.text;
            MainHotUIRet ret = JsonUtility.FromJson<MainHotUIRet>(json);
            var tContent = this.transform;
            for (int j = 0; j < ret.data.Length; j++)
            {
                Data data = ret.data[j];

                // Child j must exist and carry a RoomItemUI. With 8 entries, children 0 to 7 are
                // refilled and any later children keep what they showed.
                RoomItemUI room = tContent.GetChild(j).GetComponent<RoomItemUI>();
                room.Initial(data.room_src, data.room_id,new string[] { data.online, data.nickname, data.room_name });
                room.InitialImage(true);
            }
        }
        req.Dispose();
    }

    /// <summary>
    /// Each call starts another fetch and does not stop one that is already running.
    /// </summary>
    public override void Reload()
    {
        StartCoroutine(initial());
    }





    #region 内部类
    [Serializable]
    private class MainHotUIRet
    {
        public int error;
        public Data[] data;
    }
    [Serializable]
    private class Data
    {

        public string nickname;
        //热度
        public string online;
        //封面
        public string room_src;

        public string room_id;
        //房间名
        public string room_name;
    }

    #endregion
}
