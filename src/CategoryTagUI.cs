/*
 * Fills one category tag. Initial sets the heading and starts a coroutine that downloads the given
 * page, scrapes its links, and creates one item prefab under itemRoot for each match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text.RegularExpressions;
using UnityEngine.Networking;

public class CategoryTagUI : MonoBehaviour
{
    public TextMeshProUGUI title;
    public Transform itemRoot;
    public GameObject itemPrefab;
    /// <summary>
    /// Singleline lets .*? cross line breaks. Group 1 is the href and group 2 is paragraph text
    /// made only of word characters.
    /// </summary>
    static Regex regexObj = new Regex(@"<a.*?href=""(.*?)"".*?<p.*?>(\w+)</p>", RegexOptions.Singleline);

    IEnumerator initial(string url)
    {
        UnityWebRequest req = UnityWebRequest.Get(url);
        yield return req.Send();

        if (req.isError)
        {
            print(req.error);
        }
        else
        {
            string result = req.downloadHandler.text;
            MatchCollection matches = regexObj.Matches(result);

            foreach (Match m in matches)
            {
                string itemUrl = m.Groups[1].Value;
                string title = m.Groups[2].Value;

                GameObject obj = Instantiate(itemPrefab);
                obj.transform.SetParent(itemRoot,false);
                obj.GetComponent<CategoryItemUI>().Initial(title,itemUrl);
            }
                
        }
        // Reached on both the error and success paths, so the request is always disposed.
        req.Dispose();
    }

    public void Initial(string name,string url)
    {
        title.text = name;
        StartCoroutine(initial(url));
    }

}
