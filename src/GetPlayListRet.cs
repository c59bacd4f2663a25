/*
 * Serializable reply holding an integer error code and a data payload.
 */
using UnityEngine;
[System.Serializable]
public class GetPlayListRet
{
    public int error;
    public GetPlayListRet_Data data;
}
