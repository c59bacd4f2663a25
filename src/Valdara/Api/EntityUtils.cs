/*
 * Fetches JSON from a URL and maps it onto the entity types through Unity's JsonUtility, either by
 * blocking on a WebClient download or as a Task built on WebRequest's Begin/End pair. Each result
 * is an envelope holding an error code and a data payload. ToRoomKey and Fmt are separate string
 * helpers.
 */
namespace Valdara.Api
{
    using Valdara.Api.Entity;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;
    using UnityEngine;
    public static class EntityUtils
    {
        #region Helper
        /// <summary>
        /// json转实体
        /// </summary>
        static T FromJson<T>(string str)
        {
            return JsonUtility.FromJson<T>(str);
        }
        public static IEntity<IEnumerable<T>> ToEntityListAsync<T>(this string url) where T : class
        {
            string str;
            // DownloadString blocks the calling thread until the body arrives, and any
            // WebException propagates to the caller; the using block disposes the client either
            // way.
            using (var webClient = new WebClient())
                str = webClient.DownloadString(url);
            // The body is mapped as an envelope holding an error code and a data field, never as a
            // bare list. JsonUtility fills an array but no interface, so data is read as T[].
            var data = FromJson<Entity<T[]>>(str);
            return new Entity<IEnumerable<T>> { error = data.error, data = data.data };
        }


        /// <summary>
        /// 下载指定地址的json转为实体
        /// </summary>
        public static IEntity<T> ToEntityAsync<T>(this string url) where T : class
        {
            string str;
            using (var webClient = new WebClient())
                str = webClient.DownloadString(url);
            var data = FromJson<Entity<T>>(str);
            return data;
        }

        public static Task<IEntity<T>> ToEntityAsync_Task<T>(this string url,CancellationToken ct) where T:class
        {
            var wr = WebRequest.Create(url);
            var taskFactory = new TaskFactory(ct);
            // FromAsync wraps BeginGetResponse and EndGetResponse in a task that completes when
            // EndGetResponse returns or throws.
            var task = taskFactory.FromAsync<WebResponse>((callback, obj) =>
               wr.BeginGetResponse(callback, obj),(ar)=> wr.EndGetResponse(ar),null);
            return task.ContinueWith<IEntity<T>>(ret => {
                // The continuation runs whether the request succeeded or failed; checking ct first
                // makes a cancellation surface as an exception from the returned task instead of a
                // parsed result.
                ct.ThrowIfCancellationRequested();
                if (ret.IsCompleted && !ret.IsFaulted)
                {
                    using (var reader = new StreamReader(ret.Result.GetResponseStream()))
                    {
                        var json = reader.ReadToEnd();
                        var data = FromJson<IEntity<T>>(json);
                        return data;
                    }
                }
                else
                {
                    // A faulted request yields null instead of an exception, so callers must check
                    // the result for null.
                    return null;
                }

            });
        }

        /// <summary>
        /// Example: 5 with any name gives "5"; null with "music" gives "music"; null with null or
        /// "" gives an empty string.
        /// </summary>
        public static string ToRoomKey(this int? cateId,string cateName)
        {
            if(cateId.HasValue)
            {
                return cateId.ToString();
            }
            else if(string.IsNullOrEmpty(cateName))
            {
                return string.Empty;
            }
            else
            {
                return cateName;
            }
        }
        /// <summary>
        /// Thin wrapper over string.Format, so "{0}/{1}".Fmt(a, b) works as an extension call; a
        /// malformed format string throws FormatException.
        /// </summary>
        public static string Fmt(this string str, params object[] args)
        {
            return string.Format(str, args);
        }
        #endregion
    }
}
