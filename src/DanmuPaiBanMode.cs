/// <summary>
/// 弹幕的排版方式 
/// </summary>
enum DanmuPaiBanMode
{
    /// <summary>
    /// Values are 0, 1 and 2 in declaration order, so reordering renumbers them.
    /// </summary>
    UpToDown,//从上往下排版
    DownToUp,//从下往上排版
    Random//随机排版
}
