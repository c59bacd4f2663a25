/*
 * Hides the UI beneath this object and later restores it. The active state of each hidden object
 * is saved in underUIActiveState, so ReShowUnderUI brings back only what was visible. With
 * SiblingIndexMode, the set is every sibling before this one. Otherwise an empty UnderUI means
 * every other sibling, and a non-empty UnderUI means the listed objects. HideUnderUI must run
 * before ReShowUnderUI, with the same mode and layout.
 */
using UnityEngine;

/// <summary>
/// 需要让这个UI显示在其他UI的顶层时,应该将要显示在下面的UI置于本脚本GObj的下层,顺序编号必须更大
/// </summary>
public class UITop : MonoBehaviour
{
    public bool HideUnderUIByStart;
    /// <summary>
    /// 如无明确需求,勿动
    /// </summary>
    public GameObject[] UnderUI;
    /// <summary>
    /// Holds one saved flag per hidden object, indexed by position for the active mode; it stays
    /// null until HideUnderUI runs.
    /// </summary>
    bool[] underUIActiveState;


    [Tooltip("只影响下层UI")]
    public bool SiblingIndexMode = true;
    private void Start()
    {
        if (HideUnderUIByStart)
        {
            HideUnderUI();
        }
    }


    public void HideUnderUI()
    {
        // Hiding turns this object on first; only sibling mode turns it off again in
        // ReShowUnderUI.
        this.gameObject.SetActive(true);
        if (SiblingIndexMode)
        {
            var mySibling = this.transform.GetSiblingIndex();

            // Saves and hides the siblings before this one; at index 3 that means children 0, 1
            // and 2.
            underUIActiveState = new bool[mySibling];

            Transform rtrans = this.transform.parent;
            for (int i = 0; i < mySibling; i++)
            {
                var sub = rtrans.GetChild(i).gameObject;
                underUIActiveState[i] = sub.activeSelf;
                sub.SetActive(false);
            }
        }
        else if (UnderUI.Length == 0)
        {
            //应该是隐藏所有UI
            underUIActiveState = new bool[this.transform.parent.childCount];
            // The array spans every child. This object's own slot stays false and is skipped on
            // both hide and restore.
            var mySibling = this.transform.GetSiblingIndex();
            for (int i = 0; i < this.transform.parent.childCount; i++)
            {
                if (i == mySibling) continue;

                var sub = this.transform.parent.GetChild(i).gameObject;
                underUIActiveState[i] = sub.activeSelf;
                sub.SetActive(false);
            }
        }
        else
        {
            underUIActiveState = new bool[UnderUI.Length];
            for (int i = 0; i < UnderUI.Length; i++)
            {
                underUIActiveState[i] = UnderUI[i].activeSelf;
                UnderUI[i].SetActive(false);
            }
        }


    }

    public void ReShowUnderUI()
    {
        if (SiblingIndexMode)
        {
            this.gameObject.SetActive(false);
            var mySibling = this.transform.GetSiblingIndex();
            Transform rtrans = this.transform.parent;
            for (int i = 0; i < mySibling; i++)
            {
                var sub = rtrans.GetChild(i).gameObject;
                // Flags are restored by position, so siblings reordered between the two calls
                // receive another object's state.
                sub.SetActive(underUIActiveState[i]);
            }
        }
        else if (UnderUI.Length == 0)
        {
            var mySibling = this.transform.GetSiblingIndex();
            for (int i = 0; i < this.transform.parent.childCount; i++)
            {
                if (i == mySibling) continue;
                var sub = this.transform.parent.GetChild(i).gameObject;
                sub.SetActive(underUIActiveState[i]);
            }
        }
        else
        {
            for (int i = 0; i < UnderUI.Length; i++)
            {
                UnderUI[i].SetActive(underUIActiveState[i]);
            }
        }
    }



}
