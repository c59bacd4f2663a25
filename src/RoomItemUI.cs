/*
 * A room card. Initial stores the cover URL, the room id and the name, and fills the labels.
 * InitialImage downloads the cover and falls back to DefaultTexture on failure. BackToPool hides
 * the card and returns it to the shared pool. A click records the room in RoomInfoManage and loads
 * scene 1.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Valdara.Api.Entity;

/// <summary>
/// 房间卡片:封面,文字,点击进入房间
/// </summary>
public class RoomItemUI : MonoBehaviour, IPointerClickHandler
{
    public ImageItemManage imgManage;
    /// <summary>
    /// 卡片上的文字,依次填入Initial的texts
    /// </summary>
    public TextMeshProUGUI[] Texts;

    string pic;
    string roomId;
    string roomName;

    public void Initial(string pic, string roomId, string[] texts)
    {
        this.pic = pic;
        this.roomId = roomId;
        //调用方都把房间名放在第三个
        this.roomName = texts[2];
        // Only the shorter length is copied, so 4 texts on a 3-label card drop the fourth.
        for (int i = 0; i < Mathf.Min(texts.Length, Texts.Length); i++)
        {
            Texts[i].text = texts[i];
        }
    }

    /// <summary>
    /// now为true:当前窗口立即加载,不设超时;false:慢速预热,5秒超时
    /// </summary>
    public void InitialImage(bool now)
    {
        // The tag marks the card as having started its image load; BackToPool clears it.
        gameObject.tag = "initialed";
        ImageDownLoad.Instance.StartCoroutine(ImageDownLoad.Instance.GetTextureParallel(pic, (ok, tex) =>
        {
            if (ok)
                imgManage.SetTexture(tex);
            else
                imgManage.SetTexture(imgManage.DefaultTexture);
        }, now ? -1 : 5));
    }

    public void BackToPool()
    {
        gameObject.SetActive(false);
        gameObject.tag = "Untagged";
        // The card is hidden and untagged before it goes back into the pool's RoomItemUI list.
        ObjectsPool.Instance[ObjectsPoolContentTypeEnum.RoomItemUI].Add(gameObject);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // roomId must be a decimal integer, or int.Parse throws before any field is set.
        RoomInfoManage.RoomId = int.Parse(roomId);
        RoomInfoManage.RoomEntity = new RoomEntity()
        {
            room_id = RoomInfoManage.RoomId,
            room_name = roomName
        };
        SceneManager.LoadScene(1);
    }
}
