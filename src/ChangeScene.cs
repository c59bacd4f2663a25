/*
 * Runs an optional callback, shows a loading mask if one is set, then starts loading a scene by
 * name asynchronously.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ChangeScene : MonoBehaviour
{
	public void ChangeSceneByName(string sceneName)
	{
		if (this.BeforeChange != null)
		{
			this.BeforeChange();
		}
		if (this.LoadingSceneMask != null)
		{
			this.LoadingSceneMask.SetActive(true);
			// The mask must carry a UITop component.
			this.LoadingSceneMask.GetComponent<UITop>().HideUnderUI();
		}
		SceneManager.LoadSceneAsync(sceneName);
	}

	public Action BeforeChange;

	public GameObject LoadingSceneMask;
}
