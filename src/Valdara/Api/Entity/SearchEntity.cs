/*
 * Search result holding a count and an array of matched rooms.
 */
namespace Valdara.Api.Entity
{
    using System;

    [Serializable]
    public class SearchEntity
    {
        public int count;

        public SearchRoomsEntity[] room;
    }
}
