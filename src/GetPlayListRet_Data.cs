/// <summary>
/// GetPlayListRet的data,没有字段被读取
/// </summary>
[System.Serializable]
public class GetPlayListRet_Data
{
}
