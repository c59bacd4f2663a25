/*
 * Keeps one persistent StatusBarShow that turns off dimming and hides the Android navigation bar
 * at start; KeepLiveData only holds two times.
 */
using UnityEngine;

public class KeepLiveData
{
    public System.DateTime SendKeepLiveTime;
    public System.DateTime ReceiveKeepLiveTime;
}
public class StatusBarShow : MonoBehaviour
{
    public static StatusBarShow Instance;
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
    }

    // Use this for initialization
    void Start()
    {        
        // Awake made the first copy Instance, so any later copy, such as one in a reloaded scene,
        // destroys itself here.
        if (Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        AndroidStatusBar.dimmed = false;
     
        ShowBar(false);

        DontDestroyOnLoad(gameObject);

    }

    public void ShowBar(bool show=true)
    {
        if (show)
        {
            AndroidStatusBar.navigationBarState = AndroidStatusBar.States.VisibleOverContent;
        }
        else
        {
            AndroidStatusBar.navigationBarState = AndroidStatusBar.States.Hidden;
        }
    }
}
