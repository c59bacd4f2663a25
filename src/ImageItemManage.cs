/*
 * Fits a texture into a grid cell, keeping its aspect ratio at the cell's width, then tags the
 * item as ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageItemManage : MonoBehaviour
{
	public void SetTexture(Texture2D Texture)
	{
		float ratio = (float)Texture.height / Texture.width;
		this.parentGrid = base.GetComponentInParent<GridLayoutGroup>();
		Vector2 cellSize = this.parentGrid.cellSize;
		float height = cellSize.x * ratio;
		this.Img.texture = Texture;
		this.Img.uvRect = new Rect(0f, 0f, 1f, 1f);
		(base.transform as RectTransform).anchorMin = new Vector2(0f, 1f - height / cellSize.y);
		base.gameObject.tag = "batchImgReady";
	}

	public Texture2D DefaultTexture;

	public RawImage Img;

	private GridLayoutGroup parentGrid;
}
