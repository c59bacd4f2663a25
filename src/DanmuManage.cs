/*
 * Moves one pooled Text comment right to left across the danmu area and returns it to
 * DanmuPaiBan's pool at the end. DanmuPaiBan sets time, then calls Initial to measure the text and
 * derive the end point and V, then Fire. Update interpolates by elapsed real time, so the trip
 * takes time seconds.
 */
using Valdara.SDK.Messages;
using UnityEngine;
using UnityEngine.UI;

public class DanmuManage : MonoBehaviour
{
  float danmuFinalPosiX;
  /// <summary>
  /// 用的的时间
  /// </summary>
  public float time;
  float createTime;
  float timeFactor;
  public Text txt;
  public float Width;
  RectTransform RectTransform;
  /// <summary>
  /// 判断弹幕是否被全部看到
  /// </summary>
  public bool IsAllShow;

  float HideX;
  public float V;
  public float X;

  bool isStart;
  Vector2 sp;
  public bool IsHide;
  // Use this for initialization
  void Start()
  {
    RectTransform = this.transform as RectTransform;
  }
  void Update()
  {
    if (isStart)
    {
      //                                                        开始   结束  t     
      X = Mathf.LerpUnclamped(sp.x, HideX, (Time.realtimeSinceStartup - createTime) * timeFactor);
      RectTransform.anchoredPosition = new Vector2(X, sp.y);
      if (X - HideX < 1)
      {
        Hide();
        return;
      }
      if (!IsAllShow && X + Width < DanmuPaiBan.Instance.danmuStartPosiX)
      {
        // Set once the right edge has passed the entry X, which frees the line for the next
        // comment.
        IsAllShow = true;
      }
    }
  }
  public void Initial(string content, Color color, float danmuStartX, float danmuFinalPosiX, float sizeScale = 1)
  {
    if (txt == null)
    {
      txt = this.GetComponent<Text>();
    }
    txt.enabled = true;
    txt.fontSize = (int)(txt.fontSize * sizeScale);
    this.txt.text = content;
    this.txt.color = color;
    this.Width = txt.preferredWidth;
    HideX = danmuFinalPosiX - Width;
    this.danmuFinalPosiX = danmuFinalPosiX;
    timeFactor = 1 / time;
    // Example: entry 400, exit -400 and Width 100 give HideX -500; with time 5, V is 900 / 5 = 180
    // px/s.
    V = (danmuStartX - HideX) * timeFactor;
    X = danmuStartX;
    IsHide = false;
  }
  public void Fire(Vector2 startPosi)
  {
    if (txt == null)
    {
      txt = this.GetComponent<Text>();
    }
    this.txt.rectTransform.anchoredPosition = startPosi;
    createTime = Time.realtimeSinceStartup;
    sp = startPosi;
    isStart = true;
  }
  public void Hide()
  {
    DanmuPaiBan.DanmuPool.Enqueue(this.gameObject);//回收
    DanmuPaiBan.Instance.DanmuLiveCount--;
    IsHide = true;
    // Clearing isStart keeps Update from hiding and enqueuing the same object twice.
    isStart = false;
    txt.enabled = false;
    IsAllShow = false;
    X = 0;
    V = 0;
  }
}
