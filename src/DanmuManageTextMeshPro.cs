/*
 * Drives one pooled TextMeshPro comment for DanmuPaiBanTextMeshPro. Initial builds its rich text
 * and derives the speed V, Fire places it at the entry X, and Update steps it left each frame
 * until it returns itself to the pool. Position lives in anchoredPositionCache and is copied to
 * the RectTransform, with X mirrored for the layout's catch-up test.
 */
using Valdara.SDK.Messages;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// TextMeshPro comment that moves at a fixed speed and opens the filter panel on a long
/// press.
/// </summary>
public class DanmuManageTextMeshPro : MonoBehaviour,IPointerDownHandler,IPointerUpHandler
{
  /// <summary>
  /// Shared by all comments; DanmuPaiBanTextMeshPro.Start sets it from saved settings before its
  /// first comment is built.
  /// </summary>
  public static float FontSize;
  float danmuFinalPosiX;
  /// <summary>
  /// 用的的时间
  /// </summary>
  public float time;
  public float time_normal;
  float createTime;
  float timeFactor;
  public TextMeshProUGUI txt;
  public float Width;
  /// <summary>
  /// Line this object was last placed on, set by the layout class and kept through Hide, so the
  /// layout can clear the stale line entry on reuse.
  /// </summary>
  public int ArrangeLineSlotIndex;
  Vector2 anchoredPositionCache;
  static bool settingIsCached;
  static bool IsShowFansPai = false;
  static bool IsShowUserInfo = false;


  RectTransform RectTransform;
  /// <summary>
  /// 判断弹幕是否被全部看到
  /// </summary>
  public bool IsAllShow;

  float HideX;
  public float V;
  public float X;

  float endX_Precaculate;

  bool isStart;
  Vector2 sp;
  public bool IsHide;
  ChatMessage msg;
  float addXEachFrame;
  float pointerDownTime;
  bool isPress;
  float pressTimeThreshold = 0.5f;
  // Use this for initialization
  void Start()
  {
    if (!settingIsCached)
    {
      // When nothing is saved, the fan badge defaults to on and the user info to off; both flags
      // are static and shared by every comment.
      IsShowFansPai = PlayerPrefs.GetInt(DanmuSetting.ShowFansPaiKey, 1) == 1;
      IsShowUserInfo = PlayerPrefs.GetInt(DanmuSetting.ShowUserInfoKey, 0) == 1;
    }
    txt.fontSize = FontSize;
    RectTransform = this.transform as RectTransform;
  }
  void Update()
  {
    if (isStart)
    {
      // The step is scaled by the frame's time, so the speed holds at any frame rate.
      anchoredPositionCache = anchoredPositionCache + new Vector2(addXEachFrame * Time.deltaTime * 60f, 0);
      RectTransform.anchoredPosition = anchoredPositionCache;
      X = anchoredPositionCache.x;
      if (anchoredPositionCache.x - HideX < 1)
      {
        Hide();
        return;
      }
      if (!IsAllShow && anchoredPositionCache.x < endX_Precaculate)
      {
        IsAllShow = true;
      }
    }
    if(isPress)
    {
      // Measured in real time. Clearing isPress opens the panel once per press, and OnPointerUp
      // before 0.5 s cancels it.
      if(Time.realtimeSinceStartup - pointerDownTime > pressTimeThreshold)
      {
        FilterTargetDanmuSetting.Instance.gameObject.SetActive(true);
        FilterTargetDanmuSetting.Instance.Initial(msg);
        isPress = false;
      }
    }
  }
  public void Initial(ChatMessage msg, Color color, bool isFriend,
    float danmuStartX, float danmuFinalPosiX, float sizeScale = 1)
  {
    this.msg = msg;
    if (txt == null)
    {
      txt = this.GetComponent<TextMeshProUGUI>();
    }
    txt.enabled = true;
    // Set here, since Start runs only after the first Initial and Fire.
    txt.fontSize = FontSize * sizeScale;
    //增加粉牌等级显示
    if (IsShowFansPai && msg.bnn != string.Empty)
    {
      // Badge text goes before the message, and user info and the reverse tag after it. The friend
      // name is prefixed last, so it leads the whole string.
      txt.text = string.Format("<voffset=0.2em><size=70%><#00FFFF>{1} {2}级</sup></color></size></voffset>{0}", msg.txt, msg.bnn, msg.bl);
    }
    else
    {
      txt.text = msg.txt;
    }
    if (IsShowUserInfo)
    {
      txt.text += string.Format("<voffset=0.2em><size=70%><#00BFFF>{0} {1}级</sup></color></size></voffset>", msg.nn, msg.level);
    }
    if (msg.rev == 1)
    {
      txt.text += string.Format("<voffset=0.2em><size=70%><#00BFFF>反向弹幕</sup></color></size></voffset>");
    }
    if (isFriend)
    {
      txt.text = msg.nn + ":" + txt.text;
    }
    this.txt.color = color;
    this.Width = txt.preferredWidth;

    var rt = this.transform as RectTransform;
    // Widens the rect to the measured text, so its width equals Width.
    rt.sizeDelta = new Vector2(Width, rt.sizeDelta.y);

    HideX = danmuFinalPosiX - Width;
    this.danmuFinalPosiX = danmuFinalPosiX;
    timeFactor = 1 / time;
    // Example: entry 400, exit -400 and Width 200 give HideX -600. With time 8, V = 1000 / 8 =
    // 125, a step of about -2.08 px per 1/60 s; a V of 600 would give -10 and be capped.
    V = (danmuStartX - HideX) * timeFactor;
    X = danmuStartX;
    IsHide = false;
    //每1/60秒移动距离为速度除以60
    addXEachFrame = -1f * V / 60f;
    // Max with -5 caps the step at 5 pixels per 1/60 s, so fast comments scroll slower than V says.
    addXEachFrame = Mathf.Max(addXEachFrame, -5);
  }
  public void Fire(Vector2 startPosi)
  {
    if (txt == null)
    {
      txt = this.GetComponent<TextMeshProUGUI>();
    }
    this.txt.rectTransform.anchoredPosition = startPosi;
    anchoredPositionCache = (this.transform as RectTransform).anchoredPosition;
    createTime = Time.realtimeSinceStartup;
    sp = startPosi;
    isStart = true;

    // Equivalent to the right edge passing the entry X, as used for IsAllShow.
    endX_Precaculate = sp.x - Width;
  }
  public void Hide()
  {
    DanmuPaiBanTextMeshPro.DanmuPool.Enqueue(this.gameObject);//回收
    DanmuPaiBanTextMeshPro.Instance.DanmuLiveCount--;
    IsHide = true;
    isStart = false;
    txt.enabled = false;
    IsAllShow = false;
    X = 0;
    V = 0;
  }

  public void OnPointerDown(PointerEventData eventData)
  {
    pointerDownTime = Time.realtimeSinceStartup;
    isPress = true;
  }

  public void OnPointerUp(PointerEventData eventData)
  {
    isPress = false;
  }
}
