namespace Valdara.Api.Entity
{
    using System;

    /// <summary>
    /// 用户头像,UserEntity.avatar
    /// </summary>
    [Serializable]
    public class AvatarEntity
    {
    }
}
