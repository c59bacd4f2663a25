/*
 * Builds a column of category buttons from the stored history, underlines the selected one and
 * moves it to the top. Clicking a button reaches ClickCategory, which asks the loader to load that
 * category's page from the site prefix joined with its url, underlines it and updates its sort
 * time in the database. AddCategory saves a category and either reuses the child whose label
 * matches its name or creates a new button at the top.
 */
using System;
using System.Collections.Generic;
using SQLite4Unity3d;
using TMPro;
using UnityEngine;

public class HistoryLookCategoryUI : MonoBehaviour
{
	private void Start()
	{
		IEnumerable<HistoryCategory> historyCategorys = ValdaraDanmuDB.Instance.ds.GetHistoryCategorys();
		// Only the first stored category is underlined on creation and then clicked, so it becomes
		// the loaded and selected one.
		bool isFirst = true;
		foreach (HistoryCategory historyCategory in historyCategorys)
		{
			CategoryItemUI categoryItemUI = this.addCategory(historyCategory.Name, historyCategory.Url, isFirst);
			if (isFirst)
			{
				this.ClickCategory(categoryItemUI);
			}
			isFirst = false;
		}
	}

	private CategoryItemUI addCategory(string name, string url, bool setFontStyle = true)
	{
		GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.CategoryUIPrefab);
		obj.transform.SetParent(base.transform, false);
		CategoryItemUI item = obj.GetComponent<CategoryItemUI>();
		item.Initial(name, url);
		if (setFontStyle)
		{
			this.SetClickFontStyle(item);
		}
		return item;
	}

	public void AddCategory(string name, string url, bool setFontStyle = true)
	{
		bool added = ValdaraDanmuDB.Instance.ds.HistoryCategoryAddOrUpdate(new HistoryCategory
		{
			Name = name,
			Url = url
		});
		// A false result is handled as the category already having a button, which is found by its
		// label text, underlined and moved first.
		if (!added)
		{
			this.SetClickFontStyle(name).SetAsFirstSibling();
		}
		else
		{
			this.addCategory(name, url, setFontStyle).transform.SetAsFirstSibling();
		}
	}

	public void ClickCategory(CategoryItemUI item)
	{
		this.Loader.SendMessage("LoadUpersAndTags", "https://www.valdara.com" + item.url);
		this.SetClickFontStyle(item);
		item.transform.SetAsFirstSibling();
		ValdaraDanmuDB.Instance.ds.UpdateHistoryCategorySortTime(item.CategoryName);
	}

	public void SetClickFontStyle(CategoryItemUI item)
	{
		foreach (Transform child in base.transform)
		{
			if (child != item.transform)
			{
				child.GetComponent<CategoryItemUI>().Name.fontStyle = FontStyles.Normal;
			}
			else
			{
				item.Name.fontStyle = FontStyles.Underline;
			}
		}
	}

	public Transform SetClickFontStyle(string name)
	{
		Transform found = null;
		foreach (Transform child in base.transform)
		{
			TextMeshProUGUI label = child.GetComponent<CategoryItemUI>().Name;
			if (label.text == name)
			{
				label.fontStyle = FontStyles.Underline;
				found = child;
			}
			else
			{
				label.fontStyle = FontStyles.Normal;
			}
		}
		return found;
	}

	public WebPageLoader Loader;

	public GameObject CategoryUIPrefab;
}
