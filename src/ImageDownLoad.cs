/*
 * Hosts the shared download coroutines behind a static Instance. GetTextureParallel fetches a URL
 * and reports through its callback either (true, texture) or (false, null).
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 图片下载,各处的下载协程都挂在它上面跑
/// </summary>
public class ImageDownLoad : MonoBehaviour
{
    public static ImageDownLoad Instance;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// timeout单位秒,小于等于0不设超时;失败时回调(false, null)
    /// </summary>
    public IEnumerator GetTextureParallel(string url, Action<bool, Texture2D> callback, int timeout)
    {
        UnityWebRequest req = UnityWebRequest.Get(url);
        if (timeout > 0)
            req.timeout = timeout;
        yield return req.Send();
        // Any response other than 200 counts as a failure, even when the request itself succeeded.
        if (req.isError || req.responseCode != 200)
        {
            callback(false, null);
        }
        else
        {
            // The 2×2 texture is only a starting size; LoadImage resizes it to the image and
            // returns false for data it cannot decode.
            var tex = new Texture2D(2, 2);
            if (tex.LoadImage(req.downloadHandler.data))
                callback(true, tex);
            else
                callback(false, null);
        }
    }
}
