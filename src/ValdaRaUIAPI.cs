/*
 * Holds the endpoint URLs and a small download helper. MainHotUrl builds the hot-room query with
 * the current time in seconds. The private DownHtml wraps HttpWebRequest's Begin/End pair in a
 * task that reads the body as text and yields an empty string on failure. Its public overload
 * starts a coroutine on a given MonoBehaviour once that task ends.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net; 
using System.IO; 
using UnityEngine;
using System.Threading.Tasks;
using Unity.IO.Compression;

public class ValdaRaUIAPI 
{
    //api
    public string MainYanZhiUrl = "https://apiv2.douyucdn.cn/live/home/custom?chan_id=121&client_sys=android";

    public string MainRollImgUrl = "https://capi.douyucdn.cn/api/v1/slide/6?version=2.53&client_sys=android";

    /// <summary>
    /// 热门房间列表，time为当前的Unix秒
    /// </summary>
    public static string MainHotUrl()
    {
        // Subtracts the tick count of the Unix epoch and divides by 10,000,000 ticks per second to
        // get whole seconds.
        long epoch = (System.DateTime.Now.ToUniversalTime().Ticks - 621355968000000000L) / 10000000L;
        string api = "https://capi.douyucdn.cn/api/v1/getbigDataRoom?aid=android1&client_sys=android&time=" + epoch.ToString() + "&token=YOUR_TOKEN&auth=YOUR_AUTH";
        return api;
    }
 
    /// <summary>
    /// One factory is shared by every DownHtml call.
    /// </summary>
    private TaskFactory tf = new TaskFactory();


    //基础版,不考虑时延
    private Task<string> DownHtml(string url)
    {
        var req = (HttpWebRequest)WebRequest.Create(url);
        Task<WebResponse> task = tf.FromAsync<WebResponse>(req.BeginGetResponse, req.EndGetResponse, null);
        return task.ContinueWith(_t =>
        {
            //判断当前这个Task是啥状态
            if (_t.IsCompleted && !_t.IsFaulted)
            {
                Debug.Log("coxx");
                using (var rp = new StreamReader(_t.Result.GetResponseStream()))
                {
                    return rp.ReadToEnd();
                }
            }
            Debug.Log(_t.Exception.ToString());
            return string.Empty;
        });
    }

    /// <summary>
    /// 下载完HTTP后运行一个协程处理HTML
    /// </summary>
    public void DownHtml(MonoBehaviour runner,string url,IEnumerator htmlProcess)
    {
        // The downloaded text is discarded; the continuation queues the coroutine's start on the
        // Unity main thread.
        this.DownHtml(url).ContinueWith(t=> UnityThread.executeInUpdate(() => runner.StartCoroutine(htmlProcess)));
    }
}
