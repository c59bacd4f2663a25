/*
 * Slides a Focus marker to the clicked category button, tweening its world Y over half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CategorysUIManage : MonoBehaviour {
    public RectTransform Focus;
	// Use this for initialization
	void Start () {
        var btns= GetComponentsInChildren<Button>();
        for (int i = 0; i < btns.Length; i++)
        {
            var btn = btns[i];
            // The first button is clicked before OnClick is attached, so Focus stays put for it.
            if(i==0)
            btn.onClick.Invoke();
            btn.onClick.AddListener(()=> {
                OnClick(btn);
            });
        }
	}
	public void OnClick(Button btn)
	{
        Focus.DOMoveY(btn.transform.position.y, 0.5f);
	}
}
