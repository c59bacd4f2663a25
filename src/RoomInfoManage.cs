/*
 * Static fields that RoomItemUI sets on a card click, just before loading scene 1.
 */
using Valdara.Api.Entity;

/// <summary>
/// 将要打开的房间,由场景1读取
/// </summary>
public static class RoomInfoManage
{
    public static int RoomId;
    public static RoomEntity RoomEntity;
}
