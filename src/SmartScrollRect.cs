/*
 * Loads the item images of a grid scroll list in windows of windowSize children and hands each
 * loaded window to SmartTextureCombine for packing. ContentChange runs while children are built
 * and loads window 0, and ContentAllLoaded then measures content and screen to enable scroll
 * handling. On scroll, the visible rows give a window index; if that window is unrecorded,
 * InitialNextWindow loads the next one and starts packing. When scrolling pauses, Update runs
 * InitialNextWindowSlowly to load the following window a child at a time. ContentReload clears the
 * records for a new list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using System.Linq;

public class SmartScrollRect : MonoBehaviour
{
    public ScrollRect rect;

    /// <summary>
    /// Indices of windows already loaded and sent for packing; InitialNextWindow extends it by one
    /// past its last entry.
    /// </summary>
    List<int> initialedWIndow = new List<int>();

    float ctny;
    float celly;
    float screenNormalizedy;
    int screenStartRowIndex;
    int screenEndRowIndex;

    int windowSize = 28;

    int crtWindowIndex;

    Coroutine InitialNextWindowCoroutine;

    bool contentLoaded = false;

    public SmartTextureCombine TextureCombine;

    bool needPreCache = true;//判读是否还有小窗口队列需要缓存


    private void Start()
    {
        rect.onValueChanged.AddListener( (v) =>
        {
            if (contentLoaded)
            {
                lastScrollTime = Time.realtimeSinceStartup;

                // Rows are counted from the top: with ctny 2800, celly 200, position 0.5 and
                // screenNormalizedy 0.4, start is 7 and end is 12.6, cut to 12.
                screenStartRowIndex = (int)((1 - rect.verticalNormalizedPosition) * ctny / celly);
                screenEndRowIndex = (int)((1 - rect.verticalNormalizedPosition + screenNormalizedy) * ctny / celly);
                // 12 * 2 / 28 divides as integers to 0 before CeilToInt, so the window index is
                // rounded down, not up.
                crtWindowIndex = Mathf.CeilToInt(screenEndRowIndex* 2 / windowSize);
              
                if (initialedWIndow.Contains(crtWindowIndex))
                {
                    return;
                }
                InitialNextWindow();
               
            }
        });
    }
    private void InitialNextWindow()
    {
        // Stops the slow precache so it and this load don't work on children at once.
        if (InitialNextWindowCoroutine!=null)
        {
            StopCoroutine(InitialNextWindowCoroutine);
            InitialNextWindowCoroutine = null;
        }

        // ContentChange adds window 0 only when a list has more than windowSize children, so for
        // a shorter list the window loaded is window 0. Otherwise it is the one after the last
        // added, not crtWindowIndex.
        int nextIndex = initialedWIndow.Count == 0 ? 0 : initialedWIndow[initialedWIndow.Count - 1] + 1;
        int cacheStartIndex = nextIndex * windowSize;

        bool sendMsg = false;

        if (!initialedWIndow.Contains(nextIndex))
        {           
            for (int i = cacheStartIndex;i< Mathf.Min(cacheStartIndex+windowSize, rect.content.transform.childCount); i++)
            {
                var child = rect.content.transform.GetChild(i);
                if (!child.CompareTag("initialed"))
                {
                    child.GetComponent<RoomItemUI>().InitialImage(true);
                    sendMsg = true;
                }
            }
            // Recorded even if every child was already tagged "initialed", in which case nothing
            // is packed.
            initialedWIndow.Add(nextIndex);
            if(sendMsg)
                StartCoroutine(TextureCombine.CombineSub(nextIndex * windowSize, windowSize));

            // Lets Update start another slow precache once scrolling pauses.
            needPreCache = true;

        }
    }

    private float SleepTimeThreshold = 0.1f;//鼠标停止滚动
    float lastScrollTime;
    float coolingTime = 0.1f;//温和缓存时常
    private IEnumerator InitialNextWindowSlowly()
    {
        // With crtWindowIndex 2 and windowSize 28 this starts at child 84; with 80 children the
        // check below ends at once.
        int cacheStartIndex = (this.crtWindowIndex+1) * windowSize;

        //当初始化完毕后,温柔缓存下一个区域
        if (!initialedWIndow.Contains(crtWindowIndex+1))
        {
            int childCount = rect.content.transform.childCount;
            if (cacheStartIndex > childCount - 1)
            {
                needPreCache = false;
                yield break;
            }
            int count = cacheStartIndex + windowSize;
            if (count >= rect.content.transform.childCount)
            {
                count = rect.content.transform.childCount;
                needPreCache = false;
            }
            for (int i = cacheStartIndex; i < count; i++)
            {
                var child = rect.content.transform.GetChild(i);
                if (!child.CompareTag("initialed"))
                {
                    child.GetComponent<RoomItemUI>().InitialImage(false);
                }
                // Waits coolingTime after each child to spread the loading out; these children are
                // neither packed nor recorded in initialedWIndow.
                yield return new WaitForSeconds(coolingTime);
            }

            // The handle stored by Update is not cleared when this ends, so Update starts no new
            // run until InitialNextWindow or ContentReload clears it.
            needPreCache = false;
        }
    }

    public void ContentAllLoaded()
    {
        var cs = GetComponentInParent<UnityEngine.UI.CanvasScaler>();

        float w = Screen.width / cs.referenceResolution.x;

        // Screen height in reference units when the scaler follows width: with a 720 reference
        // width on a 1080 by 1920 screen it is 1280.
        float screenHeight = cs.referenceResolution.x / Screen.width * Screen.height;

        this.contentLoaded = true;
        this.ctny = Mathf.Abs(rect.content.sizeDelta.y);
        GridLayoutGroup gridLayout = rect.content.GetComponent<GridLayoutGroup>();

        this.celly = gridLayout.cellSize.y;
        // Fraction of the content height one screen covers, added to the scroll position to find
        // the last visible row.
        this.screenNormalizedy = screenHeight / ctny;

        screenStartRowIndex = 0;
        screenEndRowIndex = (int)(screenHeight / celly);
        crtWindowIndex =Mathf.CeilToInt(screenEndRowIndex*2 / windowSize);
    }
    public void ContentReload()
    {
        contentLoaded = false;
        // A reloaded list starts its windows afresh.
        initialedWIndow.Clear();
        needPreCache = true;
        if (InitialNextWindowCoroutine != null)
        {
            StopCoroutine(InitialNextWindowCoroutine);
            InitialNextWindowCoroutine = null;
        }
    }
    /// <summary>
    /// Called per child while content is built. The first windowSize children load right away. When
    /// child windowSize arrives, window 0 is packed and recorded.
    /// </summary>
    public void ContentChange(RoomItemUI ri,int i, int total)
    {
        if (i < windowSize)
        {
            ri.InitialImage(true);

        }
        else if (i == windowSize)
        {            
           StartCoroutine( TextureCombine.CombineSub(0, windowSize));
            initialedWIndow.Add(0);
        }
    }

    private void Update()
    {
        if (contentLoaded&&(InitialNextWindowCoroutine == null))
        {
            if (!needPreCache)
                return;

            if(Time.realtimeSinceStartup- lastScrollTime > SleepTimeThreshold)
            {
                InitialNextWindowCoroutine =  StartCoroutine(InitialNextWindowSlowly());
            }
        }
    }
}
