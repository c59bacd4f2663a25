/*
 * Holds the render camera behind a static Instance and sets Application.targetFrameRate every
 * frame from Mode: 30 for Low, 60 for any other value. RenderChangingDetecter changes Mode, and
 * ScreenProtraitWorldWidth converts the shorter screen side into world units.
 */
using UnityEngine;

/// <summary>
/// 渲染相机:Low模式30帧,UnLimited模式60帧
/// </summary>
public class CameraRenderManage : MonoBehaviour
{
    public static CameraRenderManage Instance;
    public Camera renderCam;
    public CameraRenderReflashMode Mode;

    /// <summary>
    /// 竖屏时屏幕宽度对应的世界宽度
    /// </summary>
    public static float ScreenProtraitWorldWidth
    {
        get
        {
            // The shorter side is used even in landscape, so a 1920×1080 screen measures 1080
            // pixels.
            int w = Mathf.Min(Screen.width, Screen.height);
            Camera cam = Instance.renderCam;
            return cam.ScreenToWorldPoint(new Vector3(w, 0, 0)).x - cam.ScreenToWorldPoint(Vector3.zero).x;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        // Because it is applied on every Update, a change to Mode takes effect on the next frame.
        Application.targetFrameRate = Mode == CameraRenderReflashMode.Low ? 30 : 60;
    }
}
