/*
 * Turns a press and vertical drag on the top card into one flip of the stack kept by
 * CardSliderManage. A press records the pointer's world position through the render camera; while
 * the pointer is held, Update nudges child 0 vertically and calls trySliding, which flips once the
 * offset reaches 20 units. Release clears down and ends the drag. InTweening is static, so while
 * it is set no instance accepts a press.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class CardSliderTopManage : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerExitHandler {

    float downTime;
    Vector3 mousePosi;
    bool down = false;
    static bool InTweening= false;

    public int RoomId;
    public string RoomName;

    int moveIndexOffset = 0;
    
    bool exited;
    public void OnPointerDown(PointerEventData eventData)
    {
        if (InTweening)
            return;
        exited = false;

        down = true;
        mousePosi = CameraRenderManage.Instance.renderCam.ScreenToWorldPoint(Input.mousePosition);
        downTime = Time.realtimeSinceStartup;
    }
    void movingComplete()
    {
        InTweening = false;
        int index = transform.GetSiblingIndex();
        transform.parent.parent.GetChild(1).GetChild(index).GetComponent<Image>().color = Color.white;
        transform.parent.parent.GetChild(1).GetChild(index + moveIndexOffset).GetComponent<Image>().color = Color.red;


    }
    public void OnPointerUp(PointerEventData eventData)
    {
        down = false;
    }
   
    public void OnPointerExit(PointerEventData eventData)
    {
        if (InTweening)
            return;
        exited = true;
    }

    /// <summary>
    /// A drag counts as a flip once the top card has moved 20 units vertically; dragging up pulls
    /// from Down, dragging down pulls from Up. A flip ends the drag, so one press flips one card.
    /// </summary>
    void trySliding()
    {
        var rect = transform.GetChild(0) as RectTransform;

        bool ok = false;

        if (Mathf.Abs(rect.anchoredPosition.y) >= 20)
        {
            if (rect.anchoredPosition.y > 0)
            {
                ok = CardSliderManage.Instance.SlideUp();
            }
            else
            {
                ok = CardSliderManage.Instance.SlideDown();
            }
            if (ok)
                down = false;
        }

    }
    void Update () {

        if (down)
        {
            Vector3 mouse = CameraRenderManage.Instance.renderCam.ScreenToWorldPoint(Input.mousePosition);

            Vector3 dist = mouse - mousePosi;

            var rect = transform.GetChild(0) as RectTransform;
            // The step scales with how far the pointer now is from the press point, so the card
            // speeds up the further it is dragged; Time.deltaTime keeps the rate independent of
            // frame rate.
            rect.position += new Vector3(0, dist.y * Time.deltaTime * 3, 0);
            trySliding();
        }
		
	}
}
