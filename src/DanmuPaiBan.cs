/*
 * Lays out Text comments from DanmuCanvasManage's chat queue onto horizontal lines of DanmuRoot,
 * one message per frame once the connection is ready. Start derives the entry and exit X from the
 * root's width and the line count from its height. InstantiateDanmu takes a pooled or new object,
 * sets its time and fires it on the lowest line whose last comment has fully entered and would not
 * be caught. LineDanmuDict keeps the last comment per line for those tests; DanmuManage.Hide
 * refills the static pool, and FixedUpdate destroys the surplus.
 */
using Valdara.SDK;
using Valdara.SDK.Messages;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DanmuPaiBan : MonoBehaviour
{
  /// <summary>
  /// Multiplies the prefab's time, so a larger value slows comments; SpeedChange sets it to 1 plus
  /// the given value.
  /// </summary>
  private float danmuSpeed = 1.0f;

  public static DanmuPaiBan Instance;

  public RectTransform DanmuRoot;
  public RectTransform DanmuInfomationObject;
  public GameObject DanmuPrefab;
  public Color[] DanMuColor;

  Vector2 danmuStartPosiYRange;
  public float danmuStartPosiX;
  float danmuFinalPosiX;
  float danmuObjectHeight;
  int danmuObjectLineCount;
  public int DanmuLiveCount;
  Dictionary<int, DanmuManage> LineDanmuDict =
    new Dictionary<int, DanmuManage>();//key:lineIndex value
  float CheckCanFreeDanmuPoolLastTime;
  public static Queue<GameObject> DanmuPool = new Queue<GameObject>();
  // Use this for initialization
  void Start()
  {
    Instance = this;
    float halfHeight = DanmuRoot.rect.size.y / 2;
    danmuStartPosiYRange = new Vector2(-1 * halfHeight, halfHeight);
    danmuStartPosiX = DanmuRoot.rect.size.x / 2;
    danmuFinalPosiX = (DanmuRoot.rect.size.x / 2) * -1;
    danmuObjectHeight = LayoutUtility.GetPreferredHeight(DanmuInfomationObject);
    danmuObjectLineCount = (int)(DanmuRoot.rect.size.y / danmuObjectHeight);


    DanmuInfomationObject.gameObject.SetActive(false);
  }

  void FixedUpdate()
  {
    //定期销毁池子内的弹幕物体 
    if (Time.realtimeSinceStartup - CheckCanFreeDanmuPoolLastTime > 1.0f)
    {
      // Keeps at most as many pooled objects as live comments: 12 pooled and 5 live destroy 7, and
      // a zero or negative difference destroys none.
      var destroyCount = DanmuPool.Count - DanmuLiveCount;
      for (int i = 0; i < destroyCount; i++)
      {
        Destroy(DanmuPool.Dequeue());
      }
      CheckCanFreeDanmuPoolLastTime = Time.realtimeSinceStartup;
    }
  }
  // Update is called once per frame
  void Update()
  {
    if (!DanmuCanvasManage.Instance.connectReady)
    {
      return;
    }
    var msg = DanmuCanvasManage.Instance.concurrentQueue.Dequeue();
    if (msg != null)
    {
      InstantiateDanmu(msg, DanmuPaiBanMode.DownToUp);
    }
  }
  /// <summary>
  /// 判断这条线的弹幕是否已经全部看到
  /// </summary>
  /// <param name="lineIndex"></param>
  /// <returns></returns>
  bool CheckTargetLineDanmuIsAllShow(int lineIndex)
  {
    if (LineDanmuDict.ContainsKey(lineIndex))
    {
      var danmu = LineDanmuDict[lineIndex];
      // A line is open when it has no recorded comment or its last one is hidden or fully entered.
      return danmu.IsHide || danmu.IsAllShow;
    }
    else
    {
      return true;
    }
  }
  bool CanCatchUp(int lineIndex, DanmuManage danmu)
  {
    if (LineDanmuDict.ContainsKey(lineIndex))
    {
      var oldDanmu = LineDanmuDict[lineIndex];
      if (oldDanmu.IsHide)//--*--此弹幕已弃用
      {
        LineDanmuDict.Remove(lineIndex);
        return false;
      }
      if (danmu.V < oldDanmu.V)
      {
        return false;
      }
      //旧弹幕最低命（行）
      var oldDanmuLeftTime = (oldDanmu.X + oldDanmu.Width - danmuFinalPosiX) / oldDanmu.V;
      //每一帧新弹幕超过旧弹幕的距离
      var catchUpSpeed = danmu.V - oldDanmu.V;
      // Example: an old comment at X 100, Width 100, V 100 needs (200 + 400) / 100 = 6 s to pass
      // an exit of -400. A new one at V 150 gains 300 px in that time against a 200 px gap from
      // entry X 400, so the line is skipped.
      var oldDanmuGap = danmuStartPosiX - (oldDanmu.X + oldDanmu.Width);
      var catchUpLength = catchUpSpeed * oldDanmuLeftTime;
      return catchUpLength > oldDanmuGap;//看起来是最舒服的，有风险的（超时）

    }
    else  //新弹幕没人追赶
    {
      return false;
    }
  }


  void InstantiateDanmu(ChatMessage chatMsg, DanmuPaiBanMode mode)
  {
    // Counted before placement; Hide decrements it when the object is recycled.
    DanmuLiveCount++;
    GameObject danmuObject;
    if (DanmuPool.Count > 0)
    {
      danmuObject = DanmuPool.Dequeue();
      // Moves the reused object last among its siblings, so it draws over older comments.
      danmuObject.transform.SetAsLastSibling();
    }
    else {
      danmuObject = Instantiate(DanmuPrefab);
      danmuObject.transform.SetParent(DanmuRoot, false);
    }

    var danmuManage = danmuObject.GetComponent<DanmuManage>();
    // Taken from the prefab's time each time, before Initial works out V, so reuse does not
    // compound the speed.
    danmuManage.time = DanmuPrefab.GetComponent<DanmuManage>().time * danmuSpeed;
    // chatMsg.col must be a valid index into DanMuColor.
    danmuManage.Initial(chatMsg.txt, DanMuColor[chatMsg.col],
      danmuStartPosiX, danmuFinalPosiX, 1);
    float pointY;

    int start = 0;
    for (int i = start; i < danmuObjectLineCount; i++)
    {
      if (CheckTargetLineDanmuIsAllShow(i))
      {
        if (CanCatchUp(i, danmuManage))
        {
          continue;
        }
        else
        {
          pointY = i * danmuObjectHeight + danmuObjectHeight * 0.5f - danmuStartPosiYRange.y;
          danmuManage.Fire(new Vector2(danmuStartPosiX, pointY));
          if (LineDanmuDict.ContainsKey(i))
          {
            LineDanmuDict[i] = danmuManage;
          }
          else
          {
            LineDanmuDict.Add(i, danmuManage);
          }
          return;
        }

      }
    }
    //发生重叠 递补显示
    var randY = Random.Range(0, danmuObjectLineCount);
    // With every line busy or caught, a random line is used and its record replaced, even though
    // the comments may overlap.
    pointY = randY * danmuObjectHeight + danmuObjectHeight * 0.5f - danmuStartPosiYRange.y;
    danmuManage.Fire(new Vector2(danmuStartPosiX, pointY));
    LineDanmuDict[randY] = danmuManage;
  }

  private void OnRectTransformDimensionsChange()
  {
    float halfHeight = DanmuRoot.rect.size.y / 2;
    danmuStartPosiYRange = new Vector2(-1 * halfHeight, halfHeight);
    danmuStartPosiX = DanmuRoot.rect.size.x / 2;
    danmuFinalPosiX = (DanmuRoot.rect.size.x / 2) * -1;
    danmuObjectHeight = DanmuInfomationObject.rect.size.y;
    // Comments already moving keep the entry and exit X they were given.
    danmuObjectLineCount = (int)(DanmuRoot.rect.size.y / danmuObjectHeight);
  }

  void OnDestroy()
  {
    LineDanmuDict.Clear();
  }


  public void SpeedChange(float persent)
  {
    danmuSpeed = 1f + persent;
  }
}
