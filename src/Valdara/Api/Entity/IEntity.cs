namespace Valdara.Api.Entity
{
    /// <summary>
    /// Response envelope: check error before using data, because data may be empty when the call
    /// fails.
    /// </summary>
    public class IEntity<T> where T:class
    {
        /// <summary>
        ///  0成功 -1失败
        /// </summary>
        public int error;

        /// <summary>
        /// 返回数据
        /// </summary>
        public T data;
    }
}
