/*
 * Turns a row of sibling images under one moving parent into a swipeable carousel that also opens
 * a room on tap. A press disables the enclosing ScrollRect; Update then drags the parent by the
 * pointer's world-space change. On release, a tiny move that never left the image counts as a tap:
 * it stores the room in RoomInfoManage and loads scene 1. Any other release tweens the parent to
 * the current, next or previous slot, and movingComplete restores scrolling and moves the red
 * indicator.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using Valdara.Api.Entity;
using UnityEngine.Profiling;

public class RollImage : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    /// <summary>
    /// Static, so the first instance to run Start finds it, and every instance then uses that same
    /// ScrollRect.
    /// </summary>
    private static ScrollRect parentScrollRect;
    private float downTime;
    private Vector3 mousePosi;
    private bool down;
    /// <summary>
    /// Shared by all instances. It is set before a snap tween and cleared in movingComplete, and
    /// the pointer handlers return early while it is set.
    /// </summary>
    private static bool InTweening = false;

    public int RoomId;
    public string RoomName;

    /// <summary>
    /// Holds -1, 0 or +1 slots, chosen in OnPointerUp; movingComplete reads it to move the
    /// indicator.
    /// </summary>
    private int moveIndexOffset;

    bool exited = false;

    private void Start()
    {
        if (parentScrollRect == null)
        {
            parentScrollRect = GetComponentInParent<ScrollRect>();
        }

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (InTweening) return;
        if (Input.touchCount > 1) return;

        exited = false;
        // Disabled so the drag moves the carousel instead of the scroll view; movingComplete
        // enables it again.
        parentScrollRect.enabled = false;
        down = true;
        mousePosi = CameraRenderManage.Instance.renderCam.ScreenToWorldPoint(Input.mousePosition);

        downTime = Time.realtimeSinceStartup;
    }

    private void movingComplete()
    {

        parentScrollRect.enabled = true;
        int curIndex = this.transform.GetSiblingIndex();
        // Expects indicator images under the grandparent's second child, one per slot in the same
        // order. The current one turns white and the target turns red.
        transform.parent.parent.GetChild(1).GetChild(curIndex).GetComponent<Image>().color = Color.white;
        transform.parent.parent.GetChild(1).GetChild(curIndex + moveIndexOffset).GetComponent<Image>().color = Color.red;

        InTweening = false;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (InTweening) return;
        // A release during a drag always ends it, even with another touch still on the screen.
        if (Input.touchCount > 1 && !down) return;

        down = false;



        int curIndex = this.transform.GetSiblingIndex();

        var rWidth = CameraRenderManage.ScreenProtraitWorldWidth;
        // This is the parent x at which slot i is centered: -(w/2) - i*w. With w = 10, slot 0 sits
        // at -5 and slot 2 at -25.
        float curMoveOffsetX = rWidth / 2 * -1 + curIndex * rWidth * -1;

        var curMoveX = (transform.parent.transform as RectTransform).position.x;

        var moveDis = System.Math.Abs(curMoveX - curMoveOffsetX);

        // Counts as a tap when the move is no more than 5% of the width and the pointer never left
        // the image, e.g. a move of 0.4 with w = 10.
        if (moveDis <= rWidth * 0.05f && !exited)
        {
            moveIndexOffset = 0;
            movingComplete();
            RoomInfoManage.RoomId = this.RoomId;
            RoomInfoManage.RoomEntity = new RoomEntity()
            {
                room_name = this.RoomName 
            };
            SceneManager.LoadScene(1);
            return;
        }

        var deltaDownTime = Time.realtimeSinceStartup - downTime;

        InTweening = true;
        //需要算当前轮播位,偏移了倍少轮播位*分辨率即可决定选中哪张图
        if (curMoveX - curMoveOffsetX < 0)//往左迁移
        {
            //这边牵扯到无限循环的问题,只运行轮播图一半数量的图片最为stable
            if (curIndex < transform.parent.childCount - 1)
            {
                // Switches slots when dragged past 40% of the width or released within 0.2 s. With
                // w = 10, a drag of 4.5 advances, while a slow drag of 3 snaps back.
                if (moveDis > rWidth * 0.4f || deltaDownTime < 0.2f)
                {
                    moveIndexOffset = 1;
                    curMoveOffsetX = rWidth / 2 * -1 + (curIndex + 1) * rWidth * -1;
                    transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
                }
                else
                {
                    moveIndexOffset = 0;
                    transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
                }
            }
            else
            {
                // The last slot has no successor, so it snaps back to its own position.
                moveIndexOffset = 0;
                transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
            }
        }
        else//往右迁移
        {
            if (curIndex > 0)
            {
                if (moveDis > rWidth * 0.4f || deltaDownTime < 0.2f)
                {
                    moveIndexOffset = -1;
                    curMoveOffsetX = rWidth / 2 * -1 + (curIndex - 1) * rWidth * -1;
                    transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
                }
                else
                {
                    moveIndexOffset = 0;
                    transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
                }
            }
            else
            {
                moveIndexOffset = 0;
                transform.parent.DOMoveX(curMoveOffsetX, 0.2f).SetEase(Ease.OutSine).OnComplete(movingComplete);
            }
        }
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        if (InTweening) return;
        if (Input.touchCount > 1) return;
        exited = true;
    }

    private void Update()
    {
        if (down)
        {
            var cuPos = CameraRenderManage.Instance.renderCam.ScreenToWorldPoint(Input.mousePosition);
            var deltaPos = cuPos - mousePosi;
            mousePosi = cuPos;
            // Only x follows the pointer, by its world-space change since the previous frame.
            this.transform.parent.position += new Vector3(deltaPos.x, 0, 0 );
        }
    }

}
