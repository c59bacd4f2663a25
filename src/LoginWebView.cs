/*
 * Posts the username and password as a form. On success it stores the response body as cookie
 * data, both in the static CookieDict and through UsersManage. Status shows progress, failure or
 * success.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 登录界面，登录成功后网站返回的cookie存入CookieDict并保存到UsersManage
/// </summary>
public class LoginWebView : MonoBehaviour
{
    public static Dictionary<string, string> CookieDict = new Dictionary<string, string>();

    public TMP_InputField UserName, Password;
    public TextMeshProUGUI Status;

    public void SignIn()
    {
        StartCoroutine(signIn());
    }

    IEnumerator signIn()
    {
        // This in-progress text is what Program's login command waits to see replaced.
        Status.text = "登录中...";
        var req = UnityWebRequest.Post("https://www.valdara.com/member/login", new Dictionary<string, string>
        {
            { "username", UserName.text },
            { "password", Password.text },
        });
        yield return req.Send();

        // Any request error or non-200 status is reported as a failed login.
        if (req.isError || req.responseCode != 200)
        {
            Status.text = "登录失败，请检查用户名和密码";
        }
        else
        {
            var cookie = req.downloadHandler.text;
            // The whole response body is treated as the cookie string. Parsing it replaces
            // CookieDict entirely instead of merging into it.
            CookieDict = UsersManage.ParseCookie(cookie);
            UsersManage.Instance.Add(cookie);
            Status.text = "登录成功";
        }
    }
}
