/*
 * Lays out TextMeshPro comments from DanmuCanvasManage's chat queue, filtering them, reading them
 * aloud and trimming the object pool. Update takes one message per frame once connectReady is set
 * and records statistics. It drops the message if a filter rejects it and the sender is not the
 * user, otherwise hands it to InstantiateDanmu unless comments are closed. InstantiateDanmu swaps
 * emote codes for sprite tags, picks a colour, and initialises a pooled or new comment. It then
 * places it on a random free line, else the first free line. Failing both, it drops the comment
 * or, for the user's own or a friend's, uses the least overlapped line.
 */
using Valdara.SDK;
using Valdara.SDK.Messages;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DanmuPaiBanTextMeshPro : MonoBehaviour
{
  public static DanmuPaiBanTextMeshPro Instance;

  public RectTransform DanmuRoot;
  public GameObject DanmuPrefab;
  public Color[] DanMuColor;
  public Color SelftDanmuColor;//自己发的弹幕
  public TextMeshProUGUI LogTxt;
  private float danmuSpeed = 1.0f;

  Vector2 danmuStartPosiYRange;
  public float danmuStartPosiX;
  float danmuFinalPosiX;
  float danmuObjectHeight;
  int danmuObjectLineCount;
  public int DanmuLiveCount;

  public bool IsCloseDanmu;

  Dictionary<int, DanmuManageTextMeshPro> LineDanmuDict =
    new Dictionary<int, DanmuManageTextMeshPro>();//key:lineIndex value
  float CheckCanFreeDanmuPoolLastTime;
  public static Queue<GameObject> DanmuPool = new Queue<GameObject>();


  System.Random r = new System.Random();

  private const string dyEmotSearchPtn = @"\[emot:([^\]]+)\]";
  private const string dyEmotReplacePtn = @"<sprite name=$1>";
  Regex dyEmotReplaceRegex = new Regex(dyEmotSearchPtn);

  void Awake()
  {
    Instance = this;    
  }

  // Use this for initialization
  void Start()
  {
    float halfHeight = DanmuRoot.rect.size.y / 2;
    danmuStartPosiYRange = new Vector2(-1 * halfHeight, halfHeight);
    danmuStartPosiX = DanmuRoot.rect.size.x / 2;
    danmuFinalPosiX = (DanmuRoot.rect.size.x / 2) * -1;
    // Screen.height / 30 is integer division: 1080 gives 36, so lines are 43.2 high and a 600-high
    // root holds 13.
    var fontSize = PlayerPrefs.GetFloat("DanmuFontSize", Screen.height / 30);
    DanmuManageTextMeshPro.FontSize = fontSize;
    danmuObjectHeight = fontSize * 1.2f;
    danmuObjectLineCount = (int)(DanmuRoot.rect.size.y / danmuObjectHeight);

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
      // Kept before InstantiateDanmu turns emote codes into sprite tags.
      var speakTxt = msg.txt;
      DanMuStatistics.Instance.UpdateStatistics(msg.uid, msg.level);
      // All four checks must pass; failing any drops the message unless the sender is the user.
      if (!(FilterWordManageBase.IsVaild(SQLite4Unity3d.KeywordTypeEnum.BanDMCtn, msg.txt) &&
        FilterWordManageBase.IsVaild(SQLite4Unity3d.KeywordTypeEnum.BanUserName, msg.nn) &&
        FilterWordManageBase.IsVaild(SQLite4Unity3d.KeywordTypeEnum.BanLvl, msg.level.ToString()) && 
        FilterCommonManage.IsVaild(msg)
        ))
      {
        if(!SendersManage.Instance.IsSelf(msg.uid))
        {
          return;
        }
      }
      if (!IsCloseDanmu)//处理
      {
        InstantiateDanmu(msg, DanmuPaiBanMode.DownToUp);
      }
      //TTS Speaking
      if(OnOffSwitchSetting.GetInstance("SoundsOnOff").IsOn)
      {
        // Speech starts only when the synthesizer is idle; messages arriving meanwhile are not
        // spoken.
        if (MSC.Instance != null && MSC.Instance.SpeechSynthesizer_Ready &&
          MSC.Instance.SpeakingState == MSC_SpeakState.Stoped)
        {
          MSC.Instance.Speaking(speakTxt);
        }
      }

    }

    // Every 3 s the pool is trimmed to the live count; a negative difference destroys nothing.
    if (Time.realtimeSinceStartup - CheckCanFreeDanmuPoolLastTime > 3)
    {
      //定期销毁池子内的弹幕物体 
      var destroyCount = DanmuPool.Count - DanmuLiveCount;
      for (int i = 0; i < destroyCount; i++)
      {
        Destroy(DanmuPool.Dequeue());
      }
      CheckCanFreeDanmuPoolLastTime = Time.realtimeSinceStartup;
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
      var oldDanmu = LineDanmuDict[lineIndex];
      return oldDanmu.IsHide || oldDanmu.IsAllShow;
    }
    else
    {
      return true;
    }
  }
  bool CanCatchUp(int lineIndex, DanmuManageTextMeshPro newDanmu,
  out float diffLengthDivideWidth)
  {
    // Stays 0 when there is no old comment, it is hidden, or the new one is slower.
    diffLengthDivideWidth = 0;
    if (LineDanmuDict.ContainsKey(lineIndex))
    {
      var oldDanmu = LineDanmuDict[lineIndex];
      if (oldDanmu.IsHide)//--*--此弹幕已弃用
      {
        LineDanmuDict.Remove(lineIndex);
        return false;
      }

      if (newDanmu.V < oldDanmu.V)
      {
        return false;
      }

      //旧弹幕最低命（行）  距离除以速度 越接近则杀伤力越大
      var oldDanmuLeftTime = (oldDanmu.X + oldDanmu.Width - danmuFinalPosiX) / oldDanmu.V;

      //每一帧新弹幕超过旧弹幕的距离
      var catchUpSpeed = newDanmu.V - oldDanmu.V;
      var oldDanmuGap = danmuStartPosiX - (oldDanmu.X + oldDanmu.Width);

      var catchUpLength = catchUpSpeed * oldDanmuLeftTime;
      // Overlap as a share of the area width: 300 px caught against a 200 px gap on an 800 px area
      // gives 0.125, and a negative value means no catch-up.
      diffLengthDivideWidth = (catchUpLength - oldDanmuGap) / (danmuStartPosiX - danmuFinalPosiX);
      return catchUpLength > oldDanmuGap;

    }
    else  //新弹幕没人追赶
    {
      return false;
    }
  }
  private void InstantiateDanmu(ChatMessage chatMsg, DanmuPaiBanMode mode)
  {
    {//弹幕表情
      // Example: "hi[emot:abc]" becomes "hi<sprite name=abc>".
      var replacedTxt = dyEmotReplaceRegex.Replace(chatMsg.txt, dyEmotReplacePtn);
      // Rewrites the message itself; Update keeps the text to read aloud beforehand.
      chatMsg.txt = replacedTxt;
    }

    DanmuLiveCount++;
    GameObject danmuObject = null;
    if (DanmuPool.Count > 0)
    {
      danmuObject = DanmuPool.Dequeue();
    }
    if (danmuObject == null)
    {
      danmuObject = Instantiate(DanmuPrefab);
      danmuObject.transform.SetParent(DanmuRoot, false);
    }
    else 
    {
      danmuObject.transform.SetAsLastSibling();
    }

    var danmuManage = danmuObject.GetComponent<DanmuManageTextMeshPro>();
    //第3个颜色为橙色是特意针对橙弹特意设置的，因为早期Douyu橙弹直接返回的是3而不是0-5，没想到稳定后，这个代码好像已经没用了，保留也无所谓
    Color color;//chatMsg.col                                   //这个可以根据弹幕是否是自己发的动态开启关闭
    bool isOwner = false;
    // The user's own and friends' comments get SelftDanmuColor and count as owner, so they are
    // never dropped for lack of room.
    if (SendersManage.Instance.IsSelf(chatMsg.uid))
    {
      isOwner = true;
      color = SelftDanmuColor;
    }
    else
      color = DanMuColor[chatMsg.col];

    bool isFriend = false;
    if (UsersManage.Instance.IsFriend(chatMsg.nn))
    {
      isOwner = true;
      color = SelftDanmuColor;
      isFriend = true;
    }


    // Taken from time_normal each time, so reuse does not compound danmuSpeed.
    danmuManage.time = danmuManage.time_normal * danmuSpeed;
    danmuManage.Initial(chatMsg, color, isFriend, danmuStartPosiX, danmuFinalPosiX, 1);
    //防止之前框内的弹幕被新弹幕顶掉后 再被释放 
    if (danmuManage.ArrangeLineSlotIndex >= 0)
    {
      // Initial has just cleared IsHide and IsAllShow on this recycled object, so if it is still
      // recorded for its old line, that line would look busy.
      if (LineDanmuDict.ContainsKey(danmuManage.ArrangeLineSlotIndex))
        if (LineDanmuDict[danmuManage.ArrangeLineSlotIndex] == danmuManage)
        {
          LineDanmuDict.Remove(danmuManage.ArrangeLineSlotIndex);
        }
    }

    float pointY;

    int start = 0;
    // Needs danmuObjectLineCount of at least 1; zero would throw on the modulo.
    var playLine = r.Next() % danmuObjectLineCount;
    float diffLengthDivideWidth = 0;
    if (CheckTargetLineDanmuIsAllShow(playLine))
    {
      // When the new comment would catch up, placement falls through to the full scan below.
      if (CanCatchUp(playLine, danmuManage, out diffLengthDivideWidth))
      {
      }
      else
      {
        pointY = playLine * danmuObjectHeight + danmuObjectHeight * 0.5f - danmuStartPosiYRange.y;
        danmuManage.Fire(new Vector2(danmuStartPosiX, pointY));
        danmuManage.ArrangeLineSlotIndex = playLine;
        if (LineDanmuDict.ContainsKey(playLine))
        {
          LineDanmuDict[playLine] = danmuManage;
        }
        else
        {
          LineDanmuDict.Add(playLine, danmuManage);
        }
        return;
      }

    }

    //预判最佳的位置（被挡住的越少越好）
    int best = 0;
    bool hasNoObstruct = false;
    float minDiff = 1;
    for (int i = start; i < danmuObjectLineCount; i++)
    {
      var isNowLineAllShow = CheckTargetLineDanmuIsAllShow(i);
      float diff = 0;
      if (isNowLineAllShow && (!CanCatchUp(i, danmuManage, out diff)))
      {
        {
          pointY = i * danmuObjectHeight + danmuObjectHeight * 0.5f - danmuStartPosiYRange.y;

          danmuManage.Fire(new Vector2(danmuStartPosiX, pointY));
          danmuManage.ArrangeLineSlotIndex = i;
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
      // Set once any line has fully shown its comment; lines still showing one entering have
      // no overlap value and are not chosen as best.
      hasNoObstruct |= isNowLineAllShow;
      // minDiff starts at 1, so only overlaps under a full width compete; if none does, best stays
      // 0.
      if (isNowLineAllShow && diff < minDiff)
      {
        best = i;
        minDiff = diff;
      }
    }

    //发生重叠 递补显示
    if (!isOwner)
    {

      // Hide undoes the DanmuLiveCount increment and returns the unfired object to the pool.
      danmuManage.Hide();
      return;
    }
    if (hasNoObstruct)
    {
      playLine = best;
    }
    else
    {
      playLine = r.Next() % danmuObjectLineCount;
    }
    pointY = playLine * danmuObjectHeight + danmuObjectHeight * 0.5f - danmuStartPosiYRange.y;
    danmuManage.Fire(new Vector2(danmuStartPosiX, pointY));
    danmuManage.ArrangeLineSlotIndex = playLine;
    LineDanmuDict[playLine] = danmuManage;
  }

  private void OnRectTransformDimensionsChange()
  {
    float halfHeight = DanmuRoot.rect.size.y / 2;
    danmuStartPosiYRange = new Vector2(-1 * halfHeight, halfHeight);
    danmuStartPosiX = DanmuRoot.rect.size.x / 2;
    danmuFinalPosiX = (DanmuRoot.rect.size.x / 2) * -1;
    // Line height stays font-based; only the line count follows the new size.
    danmuObjectLineCount = (int)(DanmuRoot.rect.size.y / danmuObjectHeight);
  }

  void OnDestroy()
  {
    LineDanmuDict.Clear();
  }

  public void SpeedChange(float persent)
  {
    // Used as the factor directly: 2 doubles time_normal and halves V, within the step cap.
    danmuSpeed = persent;
  }
}
