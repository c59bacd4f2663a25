/*
 * Exposes an AddItem method taking a card object, with an empty body.
 */
using DG.Tweening;
using UnityEngine;

public class CardSliderUIManage : MonoBehaviour
{
   public void AddItem(GameObject card)
    {
	}
}
