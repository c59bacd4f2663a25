/*
 * Supplies card textures from the hot room list. It fetches the list JSON, then downloads each
 * room_src in turn. Every image that decodes is passed to OnNewDataCome; failed images are
 * skipped.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 卡片数据:热门房间封面
/// </summary>
public class HotImageDataProvider : CardSliderDataProvider
{
    public override void StartWork()
    {
        // The coroutine runs on ImageDownLoad.Instance.
        ImageDownLoad.Instance.StartCoroutine(work());
    }

    IEnumerator work()
    {
        string api = ValdaRaUIAPI.MainHotUrl();
        UnityWebRequest req = UnityWebRequest.Get(api);
        yield return req.Send();
        // A failed list request is logged and ends the work without invoking anything.
        if (req.isError)
        {
            Debug.Log(req.error);
            yield break;
        }
        HotRet ret = JsonUtility.FromJson<HotRet>(req.downloadHandler.text);
        for (int i = 0; i < ret.data.Length; i++)
        {
            // Yielding the nested download waits for it to finish, so images arrive in list order,
            // one at a time, with no timeout (-1).
            yield return ImageDownLoad.Instance.GetTextureParallel(ret.data[i].room_src, (ok, tex) =>
            {
                if (ok) OnNewDataCome.Invoke(tex);
            }, -1);
        }
    }

    #region 内部类
    /// <summary>
    /// JsonUtility needs these classes to be Serializable, and their field names to match the JSON
    /// keys data and room_src.
    /// </summary>
    [Serializable]
    private class HotRet
    {
        public HotItemRet[] data;
    }
    [Serializable]
    private class HotItemRet
    {
        public string room_src;
    }
    #endregion
}
