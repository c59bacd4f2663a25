/*
 * Connects to the comment server for the room held by RoomInfoManage, sorts incoming raw messages
 * into two queues, and watches the keep-alive replies. Connect builds the queues and the client.
 * Only after the connect task ends without an exception does it log in, join the group, install
 * the message handler and set connectReady. The handler fills concurrentQueue with chat messages
 * for the layout classes to take one per frame, and banConcurrentQueue with ban notices that
 * Update here turns into filtered users. Update also toggles the UI root when a tap, or a click in
 * the Windows editor, lands outside any UI element.
 */
using Valdara.SDK;
using Valdara.SDK.Messages;
using System;
using System.Net.NetworkInformation;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;

public class DanmuCanvasManage : MonoBehaviour
{
  /// <summary>
  /// Set in Awake, so other scripts can read it from their Start on.
  /// </summary>
  public static DanmuCanvasManage Instance;//单例  
  public GameObject RoomIdErrorTips;

  public GameObject UIRoot;
  public RectTransform DanmuRoot;
  /// <summary>
  /// 输出房间ID
  /// </summary>
  public Action<int> WhenRoomIdGeted;

  CancellationTokenSource cts;
  ValdaraClient cc;
  /// <summary>
  /// Created anew by each Connect and null before it. Callers treat a null Dequeue result as an
  /// empty queue.
  /// </summary>
  public ConcurrentQueue<ChatMessage> concurrentQueue;
  public ConcurrentQueue<BaseMessage> banConcurrentQueue;
  /// <summary>
  /// Shared with the client through cc.KeepLiveData. The handler stamps ReceiveKeepLiveTime, and
  /// Update compares it with SendKeepLiveTime.
  /// </summary>
  KeepLiveData keepliveData = new KeepLiveData();
  /// <summary>
  /// 判断UI根节点是否为活动状态
  /// </summary>
  bool uiRootIsShow = true;

  Animator uiRootAnimator;

  void Awake()
  {
    Instance = this;
  }
  void Start()
  {
    // Without a room entity no connection is made and connectReady stays false, so the layout
    // classes' Update returns early.
    if (RoomInfoManage.RoomEntity != null)
    {
      Connect();
    }
    else
    {
    }
  }
  public void Connect() 
  {
    concurrentQueue = new ConcurrentQueue<ChatMessage>(1024);
    banConcurrentQueue = new ConcurrentQueue<BaseMessage>(1024);
    cc = new ValdaraClient("danmu.valdara.com", 8601);
    cc.KeepLiveData = keepliveData;
    var roomid = RoomInfoManage.RoomId;
    // Raised before the connection starts, so only handlers attached before Connect see the room
    // id.
    if (WhenRoomIdGeted != null) WhenRoomIdGeted(RoomInfoManage.RoomId);
    cts = new CancellationTokenSource();
    var t = cc.ConnectAsync(cts.Token);
    // Runs after the connect task ends; a failed connect stops here, so Login and JoinGroup go
    // only to a connected client.
    t.ContinueWith((a) =>
    {
      if (a.Exception != null)
      {
        return;
      }
      cc.Login(roomid);
      cc.JoinGroup(-9999);
      cc.OnReceiveMessageRaw = msg =>
      {
        if (msg.type == "chatmsg")
        {
          var chatMsg = new Valdara.SDK.Messages.ChatMessage(msg);
          {
            concurrentQueue.Enqueue(chatMsg);
            if(DanMuStatistics.NeedCollectHotWord)
            {
              DanMuStatistics.Instance.HotWordCollect(chatMsg.txt);
            }
          }
        }
        else if (msg.type == "keeplive") 
        {
          keepliveData.ReceiveKeepLiveTime = DateTime.Now;
        }
        else if(FilterCommonManage.AutoBanJinYanUser && msg.type == "newblackres") 
        {
          banConcurrentQueue.Enqueue(msg);
        }
      };
      // Set last, after the handler is installed; the layout classes poll this flag before reading
      // the queue.
      connectReady = true;
    });
  }
  public void Disconnect()
  {
    if (cc != null)
    {
      // Runs only once Connect has created the client, and signals the token given to ConnectAsync
      // before closing.
      cts.Cancel();
      cc.Close();
    }
  }

  public void GoBack()
  {
    //横屏
    if (Screen.orientation == ScreenOrientation.LandscapeLeft)
    {
      Screen.orientation = ScreenOrientation.Portrait;
    }
    Disconnect();
    UnityEngine.SceneManagement.SceneManager.LoadScene(0);
  }
  public bool connectReady = false;
  void Update()
  {
    if (Input.touchCount > 0)
    {
      if (Input.GetTouch(0).phase == TouchPhase.Began)
      {
        if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)
          && EventSystem.current.currentSelectedGameObject == null)
        {
          UIRoot.SetActive(!UIRoot.activeSelf);
        }
      }
    }
    if (Application.platform == RuntimePlatform.WindowsEditor)
    {
      //点击弹幕控制UI显示
      if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject()
        && EventSystem.current.currentSelectedGameObject == null)
      {
        UIRoot.SetActive(!UIRoot.activeSelf);
      }
    }
    if (connectReady)
    {
      // Example: with a send interval of 10, a last send 13 s after the last received keep-alive
      // gives 13 - 10 = 3 and logs, while 12 s does not.
      var sendRange = (keepliveData.SendKeepLiveTime - keepliveData.ReceiveKeepLiveTime);
      // Total seconds, so gaps of a minute or more count in full.
      var sendSec = sendRange.TotalSeconds;
      if (sendSec - cc.KeepLiveSendInterval >= 3)
      {
        print("超过>=3秒没有收到服务器keeplive响应了" + keepliveData.SendKeepLiveTime + "  " + keepliveData.ReceiveKeepLiveTime);
      }

      if(FilterCommonManage.AutoBanJinYanUser)
      {
        // At most one ban notice is handled per frame, and only while auto-ban is on. Notices left
        // in the queue wait until it is on again.
        var msg = banConcurrentQueue.Dequeue();
        if (msg != null)
        {
          var nn = msg.Datas["dnic"].ToString();
          var sn = msg.Datas["snic"].ToString();
          // The dnic value is what gets filtered; snic only goes into the tip, which shows only
          // when AddFilterUser reports success.
          var isSuccess = FilterTargetDanmuSetting.AddFilterUser(nn);
          if(isSuccess)
          {
            StartCoroutine(TipsManage.Instance.ShowBanUserTips(nn, sn));
          }
        }
      }
    }
  }

  void OnDestroy()
  {
    // Only cancels the token; closing the client is left to Disconnect.
    if (cts != null)
      cts.Cancel();
  }
}
