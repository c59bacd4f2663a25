namespace Valdara.Api.Entity
{
    using System;

    /// <summary>
    /// EntityUtils把返回的json映射到这个类
    /// </summary>
    [Serializable]
    public class Entity<T> : IEntity<T> where T : class
    {
    }
}
