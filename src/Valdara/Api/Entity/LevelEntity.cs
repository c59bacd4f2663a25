/*
 * Pairs current and next level details as Serializable fields for JsonUtility.
 */
namespace Valdara.Api.Entity {
    using System;
    
    
    [Serializable()]
    public class LevelEntity {
        
        public LevelDetailEntity current;
        
        public LevelDetailEntity next;
    }
}
