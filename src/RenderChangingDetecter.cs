/*
 * Switches CameraRenderManage to UnLimited for a given number of seconds, then back to Low. A call
 * made while a countdown is running replaces that countdown instead of stacking with it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面要动时临时切到不限帧渲染,时间到后回到低帧
/// </summary>
public class RenderChangingDetecter : MonoBehaviour
{
    public static RenderChangingDetecter Instance;

    Coroutine backToLow;

    void Awake()
    {
        Instance = this;
    }

    public void RenderingChange(float seconds)
    {
        // Stopping the previous countdown extends the fast period: a 2 s call followed one second
        // later by a 3 s call stays UnLimited until second 4.
        if (backToLow != null)
            StopCoroutine(backToLow);
        CameraRenderManage.Instance.Mode = CameraRenderReflashMode.UnLimited;
        backToLow = StartCoroutine(toLow(seconds));
    }

    IEnumerator toLow(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        CameraRenderManage.Instance.Mode = CameraRenderReflashMode.Low;
        backToLow = null;
    }
}
