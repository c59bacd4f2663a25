/*
 * Packs the textures of child RawImages into one atlas so they share one texture and material.
 * Without a range, Start or StartWork gathers the tagged images and Update packs them once, after
 * every one is tagged "batchImgReady"; BatchCalled stops repeat packing until StartWork or Reset
 * clears it. With a range, the CombineSub coroutine waits until no image in the range is still
 * tagged "batchImg", then packs those images and frees their old textures. Complete is invoked
 * after each pack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SmartTextureCombine : MonoBehaviour
{
    public UnityEvent Complete;

    public Material BatchMaterial;
    public bool SubObjectCreated = true;

    List<RawImage> images;

    public bool BatchCalled { get; set; }
    bool startWork;

    // Use this for initialization
    void Start()
    {
        if (SubObjectCreated)
        {
            List<RawImage> allImages = new List<RawImage>();
            GetComponentsInChildren<RawImage>(allImages);
            images = allImages.Where((r) => r.gameObject.CompareTag("batchImg")).ToList();
            startWork = true;
        }
    }

    // Update is called once per frame


    void Update()
    {
        if (!startWork)
            return;
        if (BatchCalled)
            return;

        for (int i = 0; i < images.Count; i++)
        {
            // Returns on the first image not yet ready, so packing waits for all of them.
            if (!images[i].gameObject.CompareTag("batchImgReady"))
                return;
        }
        CombineSub();
    }

    public void CombineSub()
    {

        BatchCalled = true;
        List<Texture2D> ts = new List<Texture2D>();
        for (int i = 0; i < images.Count; i++)
        {
            var t = images[i].texture as Texture2D;
            ts.Add(t);
        }
        Texture2D result = new Texture2D(2, 2);
        // PackTextures grows the 2 by 2 texture to hold every input, with no padding, and returns
        // one UV rectangle per input in the same order, which becomes that image's uvRect.
        var rectes = result.PackTextures(ts.ToArray(), 0);
        var mat = BatchMaterial != null ? new Material(BatchMaterial) : null;

        for (int i = 0; i < images.Count; i++)
        {
            var image = images[i];
            image.material = mat;
            image.texture = result;
            image.uvRect = rectes[i];
        }
        Complete.Invoke();
    }
    private IEnumerable<RawImage> getChildRange(int i, int c)
    {
        for (int j = 0; j < c; j++)
        {
            // Stops early at the last child, so a range past the end yields fewer images.
            if (i + j >= transform.childCount)
                yield break;
            var img = transform.GetChild(i + j).GetComponentInChildren<RawImage>();
            yield return img;

        }
    }
    public IEnumerator CombineSub(int childIndex,int count)
    {
        var imageRange = getChildRange(childIndex, count);
        int unReadyCount = 0;
        do
        {
            // The range is a lazy query, so each pass reads the children's tags afresh.
            unReadyCount = imageRange.Where(r => r.gameObject.CompareTag("batchImg")).Count();
            yield return new WaitForEndOfFrame();
        }
        while (unReadyCount != 0);
        combineSub(imageRange.ToList());
    }
    private void combineSub(List<RawImage> imageRange)
    {
        BatchCalled = true;
        List<Texture2D> ts = new List<Texture2D>();
        for (int i = 0; i < imageRange.Count; i++)
        {
            var t = imageRange[i].texture as Texture2D;
            ts.Add(t);
        }
        Texture2D result = new Texture2D(2, 2, TextureFormat.ETC2_RGBA8, false, false);

     
        var rectes = result.PackTextures(ts.ToArray(), 0);


        Material mat;
        if(BatchMaterial != null)
        {
             mat = new Material(BatchMaterial);
        }
        else
        {
             mat = null;
        }

        for (int i = 0; i < imageRange.Count; i++)
        {
            var image = imageRange[i];
            image.material = mat;
            // Frees each image's own texture now that the atlas replaces it.
            Destroy(image.texture);
            image.texture = result;
            image.uvRect = rectes[i];
        }
        Complete.Invoke();
    }
    public void StartWork()
    {
        List<RawImage> allImages = new List<RawImage>();
        GetComponentsInChildren<RawImage>(allImages);
        // Takes only images already tagged "batchImgReady", so the next Update packs them.
        images = allImages.Where((r) => r.gameObject.CompareTag("batchImgReady")).ToList();
        startWork = true;
        BatchCalled = false;
    }
    public void Reset()
    {
        for (int i =0 ;i < images.Count;i++)
        {
            // Marks every image unready again, so Update waits for them to be tagged ready before
            // packing anew.
            images[i].tag = "batchImg";
        }
        startWork = true;
        BatchCalled = false;
    }
}
