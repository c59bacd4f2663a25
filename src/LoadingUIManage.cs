/*
 * Pull-to-refresh indicator: pulling the content down tints an image, past a threshold starts a
 * spinning animation, and once the content springs back it fires TriggerLoading once until Reset.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadingUIManage : MonoBehaviour
{
	public void ScrollViewValueChange(Vector2 v)
	{
		if (this.Loading)
		{
			return;
		}
		float pull = this.Ctn.anchoredPosition.y / Screen.height;
		// Pull is measured in units of 15% of screen height: with height 1000, y of -75 gives
		// alpha 0.5, and y below -150 sets Loading.
		pull /= 0.15f;
		if (pull < 0f)
		{
			this.Img.color = new Color(1f, 0f, 0f, -pull);
			if (pull < -1f)
			{
				this.Loading = true;
			}
		}
	}

	private void Update()
	{
		if (this.Loading && !this.startRotate)
		{
			this.startRotate = true;
			this.anim = base.transform.DORotate(new Vector3(0f, 0f, 90f), 0.5f, RotateMode.Fast).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}
		if (this.startRotate && !this.triggerLoading && Mathf.Abs(this.Ctn.anchoredPosition.y) < 0.1)
		{
			this.triggerLoading = true;
			this.TriggerLoading.Invoke();
		}
	}

	/// <summary>
	/// Must be called before another pull can register, since Loading makes ScrollViewValueChange
	/// return early.
	/// </summary>
	public void Reset()
	{
		this.Loading = false;
		this.startRotate = false;
		this.triggerLoading = false;
		this.anim.Kill(false);
		base.transform.localEulerAngles = Vector3.zero;
		this.Img.color = new Color(1f, 0f, 0f, 0f);
	}

	public RectTransform Ctn;

	public RawImage Img;

	public UnityEvent TriggerLoading;

	private bool Loading;

	private bool startRotate;

	private Tween anim;

	private bool triggerLoading;
}
