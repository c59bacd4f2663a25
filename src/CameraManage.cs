/*
 * Sets the attached camera's background to the BgColors entry at the given index.
 */
using UnityEngine;

public class CameraManage : MonoBehaviour
{
    public Color[] BgColors;
    public void SetBackground(int i)
    {
        GetComponent<Camera>().backgroundColor = BgColors[i];
    }
}
