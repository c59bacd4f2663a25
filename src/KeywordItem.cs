/*
 * Shows a filter's keyword; its button deletes that filter's database row by ID and destroys this
 * item.
 */
using System;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class KeywordItem : MonoBehaviour
{
	public void Initial(Filter filter)
	{
		this.filter = filter;
		base.GetComponentInChildren<TextMeshProUGUI>().text = filter.Keyword;
		base.GetComponentInChildren<Button>().onClick.AddListener(this.del);
	}

	private void del()
	{
		ValdaraDanmuDB.Instance.ds._connection.Delete<Filter>(this.filter.ID);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private Filter filter;
}
