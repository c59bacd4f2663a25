/*
 * Holds one room's details as public Serializable fields, which Unity's JsonUtility fills by
 * matching JSON keys to field names; room_id and online are ints, gift is an array, and the rest
 * are strings.
 */
namespace Valdara.Api.Entity {
    using System;
    
    
    [Serializable()]
    public class RoomEntity {
        
        public int room_id;
        
        public string room_thumb;
        
        public string cate_id;
        
        public string cate_name;
        
        public string room_name;
        
        public string room_status;
        
        public string owner_name;
        
        public string owner_avatar;
        
        public int online;
        
        public string owner_weight;
        
        public string fans_num;
        
        public string start_time;
        
        public GiftEntity[] gift;
    }
}
