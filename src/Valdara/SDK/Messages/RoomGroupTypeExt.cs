/*
 * Maps each RoomGroupType to its display label; Normal maps to an empty string, and any other
 * value, including UnKnow, falls to the default label.
 */
namespace Valdara.SDK.Messages
{
    public static class RoomGroupTypeExt
    {
        public static string GetName(this RoomGroupType v)
        {
            switch (v)
            {
                case RoomGroupType.Guest: return "游客";
                case RoomGroupType.Normal: return string.Empty;
                case RoomGroupType.TempAdmin: return "临时房管";
                case RoomGroupType.RoomAdmin: return "房管";
                case RoomGroupType.SuperAdmin: return "超管";
                case RoomGroupType.Owner: return "主播";
                default: return "未知";
            }
        }
    }
}
