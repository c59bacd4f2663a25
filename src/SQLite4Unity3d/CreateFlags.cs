using System;


namespace SQLite4Unity3d
{
    [Flags]
    public enum CreateFlags
    {
        None = 0,
        /// <summary>
        /// Create a primary key index for properties decorated with a <see cref="Attribute.PrimaryKeyAttribute"/>.
        /// </summary>
        ImplicitPK = 1, //1
        /// <summary>
        /// Create an index for properties decorated with an <see cref="Attribute.IndexedAttribute"/> attribute.
        /// </summary>
        ImplicitIndex = 2, //2
        /// <summary>
        /// AllImplicit equals ImplicitPK | ImplicitIndex. AutoIncPK, 4, is a separate bit and is
        /// not included.
        /// </summary>
        AllImplicit = 3, //1+2=3
        AutoIncPK = 4
    }
}
