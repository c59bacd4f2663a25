/*
 * Extends the room list entry with search-specific fields; JsonUtility fills inherited and
 * declared public fields alike from one JSON object.
 */
namespace Valdara.Api.Entity
{
    using System;

    [Serializable]
    public class SearchRoomsEntity:RoomsEntity
    {
        public string show_status;

        public string subject;

        public string show_time;

        public string specific_catalog;

        public string specific_status;

        public string vod_quality;

        public object child_id;

        public string fans;

        public int ranktype;
    }
}
