/*
 * Category button holding a name and url; a click sends itself to a ClickCategory method on this
 * object or any parent.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class CategoryItemUI : MonoBehaviour, IPointerClickHandler
{
	public void Initial(string name, string url)
	{
		this.url = url;
		this.Name.text = name;
		this.CategoryName = name;
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		base.SendMessageUpwards("ClickCategory", this);
	}

	public TextMeshProUGUI Name;

	public string url;

	public string CategoryName;
}
