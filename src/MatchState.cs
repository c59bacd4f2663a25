/// <summary>
/// 匹配状态，枚举
/// </summary>
internal enum MatchState
{
    /// <summary>
    /// HasSymbolAndMatch, 3, is the bitwise OR of HasSymbol 1 and HasMatch 2.
    /// </summary>
    HasSymbol = 1,
    HasMatch = 2,
    HasSymbolAndMatch = 3
}
