/*
 * Fetches the slide list and, for each slide, puts the downloaded texture on the RawImage of the
 * child with the same index. Unlike RollImages, it does not position children, set room data or
 * tag them, so layout and data come from the scene. Start and Reload both run GetImages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// 用于顶部轮播模块的静态合批
/// </summary>
public class RollImagesStaticBatch : IReloadable
{
    public float RollImgWidth = 540;
    public float RollImgHeight = 210;


   ValdaRaUIAPI uiApi = new ValdaRaUIAPI();


    void Start()
    {
        StartCoroutine(GetImages());
    }

    IEnumerator GetImages()
    {
        string api = "https://capi.douyucdn.cn/api/v1/slide/6?version=2.53&client_sys=android";
        UnityWebRequest req = UnityWebRequest.Get(api);
        yield return req.Send();
        if (req.isError)
        {
            print(req.error);
        }
        else
        {
            string json = req.downloadHandler.text;
            SlideRet slideRet = JsonUtility.FromJson<SlideRet>(json);
            // Non-zero error codes leave the images unchanged.
            if (slideRet.error == 0)
            {
                for (int i = 0; i < slideRet.data.Length; i++)
                {
                    // Per-iteration copy, so each callback targets its own child.
                    int i_safe = i;
                    SlideItemRet item = slideRet.data[i];
                    yield return ImageDownLoad.Instance.GetTextureParallel(item.pic_url, (ret, texture) =>
                    {
                        if (ret)
                        {
                            var child = this.transform.GetChild(i_safe);
                            // GetComponentInChildren checks the child itself before its
                            // descendants, so the RawImage may sit on the child or below it.
                            child.GetComponentInChildren<RawImage>().texture =  texture;

                        }


                    }, -1);
                }
            }

        }
        // Disposed on both branches once the loop has finished.
        req.Dispose();
    }

    public override void Reload()
    {
        StartCoroutine(GetImages());
    }

    #region 内部类
    [Serializable]
    private class SlideRet
    {
        public SlideItemRet[] data;
        public int error;
    }
    [Serializable]
    private class SlideItemRet
    {
        //应该是房间ID
        public int id;
        public string pic_url;
        //房间信息
        public SlideItemRoomRet room;
    }
    [Serializable]
    private class SlideItemRoomRet
    {
        public string room_name;
    }

    #endregion
}
