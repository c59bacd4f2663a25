/*
 * Fetches the list of top carousel images from the API, downloads each picture URL, and passes
 * every texture that arrives to OnNewDataCome. The work runs as a coroutine on
 * ImageDownLoad.Instance.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 卡片数据:顶部轮播图
/// </summary>
public class TopRollImageDataProvider : CardSliderDataProvider
{
    public override void StartWork()
    {
        ImageDownLoad.Instance.StartCoroutine(work());
    }

    IEnumerator work()
    {
        UnityWebRequest req = UnityWebRequest.Get(new ValdaRaUIAPI().MainRollImgUrl);
        yield return req.Send();
        if (req.isError)
        {
            Debug.Log(req.error);
            yield break;
        }
        SlideRet ret = JsonUtility.FromJson<SlideRet>(req.downloadHandler.text);
        // A non-zero error in the reply ends the work without any log.
        if (ret.error != 0)
            yield break;
        for (int i = 0; i < ret.data.Length; i++)
        {
            // A download that reports ok as false is dropped, and the loop moves on to the next
            // URL.
            yield return ImageDownLoad.Instance.GetTextureParallel(ret.data[i].pic_url, (ok, tex) =>
            {
                if (ok) OnNewDataCome.Invoke(tex);
            }, -1);
        }
    }

    #region 内部类
    /// <summary>
    /// Serializable so that JsonUtility can fill it, which means the field names must match the
    /// JSON keys error, data and pic_url.
    /// </summary>
    [Serializable]
    private class SlideRet
    {
        public int error;
        public SlideItemRet[] data;
    }
    [Serializable]
    private class SlideItemRet
    {
        public string pic_url;
    }
    #endregion
}
