/*
 * Keyword type codes numbered from zero: BanDMCtn, BanUserName and BanLvl.
 */
namespace SQLite4Unity3d
{
    /// <summary>
    /// 关键词类型 
    /// </summary>
    public  enum KeywordTypeEnum
    {
        BanDMCtn=0,
        BanUserName,
        BanLvl,
    }
}
