/*
 * Loads the top carousel. BatchGetImages fetches the slide list JSON and, when error is 0, waits
 * on ImageDownLoad.Instance.GetTextureParallel for each slide's picture. On success,
 * TextureCallBack puts the texture on the child with the same index, spaces it RollImgWidth apart,
 * copies the room id and name into its RollImage and tags it. Start and Reload both run
 * BatchGetImages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class RollImages : IReloadable
{
    /// <summary>
    /// Horizontal spacing of the slides: child i is placed at x = RollImgWidth * i, so with the
    /// default child 3 sits at 1620.
    /// </summary>
    public float RollImgWidth = 540;
    public float RollImgHeight = 210;


   ValdaRaUIAPI uiApi = new ValdaRaUIAPI();


    void Start()
    {
        StartCoroutine(BatchGetImages());
    }

    #region temp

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
            if (slideRet.error == 0)
            {
                for (int i = 0; i < slideRet.data.Length; i++)
                {
                    int i_safe = i;
                    SlideItemRet item = slideRet.data[i];
                    // Same per-slide download as BatchGetImages, but it fills the child inline,
                    // without the uvRect reset or the tag.
                    yield return  ImageDownLoad.Instance.GetTextureParallel(item.pic_url, (ret, texture)=>{
                        if (ret)
                        {
                            var child = transform.GetChild(i_safe);
                            var rollImgItem = child.GetComponent<RollImage>();
                            rollImgItem.RoomId = item.id;
                            rollImgItem.RoomName = item.room.room_name;
                            (child as RectTransform).anchoredPosition = new Vector2(RollImgWidth * i_safe, 0);
                            child.GetComponent<RawImage>().texture = texture;

                        }
                        
                        }, -1);
                }
            }

        }
    }
    #endregion
    IEnumerator BatchGetImages()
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
            if (slideRet.error == 0)
            {
                for (int i = 0; i < slideRet.data.Length; i++)
                {
                    // A C# for loop reuses one variable across iterations, so the callback
                    // captures this per-iteration copy instead.
                    int i_safe = i;
                    SlideItemRet item = slideRet.data[i];
                    // The loop yields on whatever GetTextureParallel returns before it moves to
                    // the next slide.
                    yield return ImageDownLoad.Instance.GetTextureParallel(item.pic_url, (ret, texture) =>
                    {
                        // A failed download leaves that child as it was.
                        if (ret)
                        {
                            TextureCallBack(texture, i_safe,item);
                        }

                    }, -1);
                }
            }

        }
        req.Dispose();
    }

    /// <summary>
    /// 图片下载的回调,这里告知图片已加载完毕
    /// 图片batch法提升了一点速度
    /// </summary>
    private void TextureCallBack(Texture tex, int childIndex,SlideItemRet item)
    {
        var child = transform.GetChild(childIndex);
        var rollImgItem = child.GetComponent<RollImage>();
        rollImgItem.RoomId = item.id;
        // These are the values RollImage hands to RoomInfoManage when this slide is tapped.
        rollImgItem.RoomName = item.room.room_name;
        (child as RectTransform).anchoredPosition = new Vector2(RollImgWidth * childIndex, 0);
        RawImage rawImage = child.GetComponent<RawImage>();
        rawImage.texture = tex;
        // Resets uvRect so the whole texture is shown.
        rawImage.uvRect = new Rect(0, 0, 1, 1);
        child.gameObject.tag = "batchImgReady";
    }

    public override void Reload()
    {
        StartCoroutine(BatchGetImages());
    }

    #region 内部类
    /// <summary>
    /// JsonUtility maps these by field name: data, error, id, pic_url and room.room_name.
    /// </summary>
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
