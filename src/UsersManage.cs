/*
 * Keeps the saved login accounts as JSON under the PlayerPrefs key Users, loaded once when
 * Instance is first read. Each account stores its raw cookie and a parsed key-value map. The map
 * is not serialized, so it is rebuilt from the cookie on load. Adding an account replaces any
 * account with the same uid and saves at once. Lookups return the first enabled account or match a
 * nickname against the stored cookies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 已登录的账号，保存在PlayerPrefs中
/// </summary>
public class UsersManage
{
    static UsersManage instance;
    public static UsersManage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UsersManage();
            }
            return instance;
        }
    }

    const string UsersKey = "Users";

    [Serializable]
    public class User
    {
        public string Cookie;
        public bool Enable;
        /// <summary>
        /// Never written to PlayerPrefs, so both the constructor and Add rebuild it from Cookie.
        /// </summary>
        [NonSerialized]
        public Dictionary<string, string> CookieDict = new Dictionary<string, string>();
    }

    [Serializable]
    public class UserList
    {
        public List<User> Users = new List<User>();
    }

    UserList users;

    /// <summary>
    /// 只在第一次使用时从PlayerPrefs读取一次
    /// </summary>
    UsersManage()
    {
        // The "{}" default gives an empty list on the first run.
        users = JsonUtility.FromJson<UserList>(PlayerPrefs.GetString(UsersKey, "{}"));
        if (users == null || users.Users == null)
        {
            users = new UserList();
        }
        foreach (var u in users.Users)
        {
            u.CookieDict = ParseCookie(u.Cookie);
        }
    }

    /// <summary>
    /// 添加账号，同一个uid的账号会被替换
    /// </summary>
    public void Add(string cookie)
    {
        var user = new User { Cookie = cookie, Enable = true, CookieDict = ParseCookie(cookie) };
        string uid;
        user.CookieDict.TryGetValue("uid", out uid);
        // A cookie without a uid leaves uid null, so it removes nothing, because parsed values are
        // never null. Adding uid=7 a second time drops the old uid=7 entry and appends the new one
        // at the end.
        users.Users.RemoveAll(u => u.CookieDict.ContainsKey("uid") && u.CookieDict["uid"] == uid);
        users.Users.Add(user);
        PlayerPrefs.SetString(UsersKey, JsonUtility.ToJson(users));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 没有可用账号时返回的CookieDict为空
    /// </summary>
    public User GetFirstEnableUser()
    {
        foreach (var u in users.Users)
        {
            if (u.Enable)
            {
                return u;
            }
        }
        // The fallback is a fresh, unsaved User with a null Cookie and an empty CookieDict, so
        // callers never get null.
        return new User();
    }

    /// <summary>
    /// nn是否为保存的账号的昵称
    /// </summary>
    public bool IsFriend(string nn)
    {
        foreach (var u in users.Users)
        {
            string nickname;
            if (u.CookieDict.TryGetValue("nickname", out nickname) && nickname == nn)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 解析 "k=v; k=v" 形式的cookie字符串
    /// </summary>
    public static Dictionary<string, string> ParseCookie(string cookie)
    {
        var dict = new Dictionary<string, string>();
        if (string.IsNullOrEmpty(cookie))
        {
            return dict;
        }
        foreach (var item in cookie.Split(';'))
        {
            var i = item.IndexOf('=');
            if (i > 0)
            {
                // Keys are trimmed, and values are trimmed and then URL-unescaped. An item with no
                // "=", or with "=" first, is skipped, and a repeated key keeps its last value. For
                // example, "uid=7; nickname=a%20b" gives uid 7 and nickname "a b".
                dict[item.Substring(0, i).Trim()] = Uri.UnescapeDataString(item.Substring(i + 1).Trim());
            }
        }
        return dict;
    }
}
