/*
 * Describes one room in a room list as public Serializable fields for JsonUtility; room_id,
 * isVertical and online are ints, and every other field is a string.
 */
namespace Valdara.Api.Entity
{
    using System;

    [Serializable]
    public class RoomsEntity
    {

        public int room_id;

        public string room_src;

        public string vertical_src;

        public int isVertical;

        public string cate_id;

        public string room_name;

        public string owner_uid;

        public string nickname;

        public int online;

        public string url;

        public string game_url;

        public string game_name;

        public string avatar;
    }
}
