/*
 * IOS_Test holds empty static hooks, and IosFuc calls NetWorkStatus on Start and shows text passed
 * to UnityNetWork on a label, clearing it two seconds later.
 */
using UnityEngine;
using System.Collections;

public static class IOS_Test
{
   static public  void StartUp()
    {
    }
    static public void StartVoice()
    {
    }
    static public void EnterURL(string url )
    {



    }
    static public void NetWorkStatus()
    {


    }





}



public class IosFuc : MonoBehaviour
{
    public UnityEngine.UI.Text label;

    private void Start()
    {
        IOS_Test.NetWorkStatus();

    }

    public void UnityNetWork(string info)
    {
        label.text = info;
        // Each call starts its own coroutine, so an earlier one can clear newer text before two
        // seconds pass.
        StartCoroutine(LabelActive(2f));
    }

    
    IEnumerator LabelActive(float time)
    {
        yield return new WaitForSeconds(time);
        label.text = null;

    }
   
}
