/*
 * Each instance registers itself in a static list from Start until destroyed, optionally sizing
 * itself to the screen; ToLandscape swaps width and height of all registered ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class MyScreenRotate : MonoBehaviour
{
	private void Start()
	{
		MyScreenRotate.Instances.Add(this);
		if (this.NeedCaculateSize)
		{
			(base.transform as RectTransform).sizeDelta = new Vector2(Screen.width, Screen.height);
		}
	}

	public static void ToLandscape()
	{
		for (int i = 0; i < MyScreenRotate.Instances.Count; i++)
		{
			RectTransform rectTransform = MyScreenRotate.Instances[i].transform as RectTransform;
			// 1080x1920 becomes 1920x1080; a second call swaps them back.
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.y, rectTransform.sizeDelta.x);
		}
	}

	private void OnDestroy()
	{
		MyScreenRotate.Instances.Remove(this);
	}

	public static List<MyScreenRotate> Instances = new List<MyScreenRotate>();

	public bool NeedCaculateSize;

	private TouchScreenKeyboard keyboard;

	public string stringToEdit = "Hello World";
}
