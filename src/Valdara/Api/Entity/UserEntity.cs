/*
 * Holds a user's account data as Serializable public fields for JsonUtility; most values,
 * including numeric-looking ones such as gold and score, are kept as strings, while
 * ios_gold_switch and token_exp are ints and avatar and level are nested objects.
 */
namespace Valdara.Api.Entity {
    using System;
    
    
    [Serializable()]
    public class UserEntity {
        
        public string uid;

        public string username;

        public string nickname;

        public string email;

        public string qq;

        public string mobile_phone;

        public string phone_status;

        public string email_status;

        public string lastlogin;

        public string has_room;

        public string groupid;

        public string is_own_room;

        public string gold1;

        public string score;

        public string follow;

        public int ios_gold_switch;

        public string gold;

        public string token;

        public int token_exp;

        public AvatarEntity avatar;

        public LevelEntity level;
    }
}
