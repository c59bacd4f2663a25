/*
 * Reloads by calling Reload on each page in its array, in order.
 */
using UnityEngine;

public class MainPageManage : IReloadable
{
	public override void Reload()
	{
		for (int i = 0; i < this.pages.Length; i++)
		{
			this.pages[i].Reload();
		}
	}

	private void Start()
	{
	}

	public IReloadable[] pages;
}
