// Stand-in for the Facebook SDK's FB calls (Facebook.Unity): one local test user, a local Graph API, dialogs answered at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        // The local test user that LogInWithReadPermissions signs in (stand-in only).
        public const string TestUserId = "1000001";
        public const string TestUserName = "Test User";
        public const string TestUserEmail = "test.user@example.com";
        // The friend the invite dialog sends to (stand-in only).
        public const string TestFriendId = "1000002";

        // Link names of the feed posts shared so far (stand-in only).
        public static readonly List<string> SharedFeeds = new List<string>();

        private static int s_requestCount;

        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>
        /// The permissions are ignored and no dialog shows, so login always succeeds at once with a
        /// random token; the SDK can also report a cancel or an error.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.CurrentAccessToken = new AccessToken { TokenString = "stand-in-token-" + Guid.NewGuid().ToString("N") };
            if (callback != null) callback(new StandInResult());
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        // Answers "me?fields=..." with the signed-in user's fields, and "/ID/picture?..." with
        // data.url on the asset server plus a blank texture.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            StandInResult res = new StandInResult();
            string path = query.Split('?')[0].Trim('/');
            string[] parts = path.Split('/');
            if (path == "me")
            {
                if (!IsLoggedIn)
                {
                    res.Error = "An active access token must be used to query information about the current user.";
                }
                else
                {
                    foreach (string field in QueryValue(query, "fields").Split(','))
                    {
                        if (field == "id") res.ResultDictionary["id"] = TestUserId;
                        else if (field == "name") res.ResultDictionary["name"] = TestUserName;
                        else if (field == "email") res.ResultDictionary["email"] = TestUserEmail;
                    }
                }
            }
            else if (parts.Length == 2 && parts[1] == "picture")
            {
                Dictionary<string, object> data = new Dictionary<string, object>();
                data["url"] = Global.assetsUrl + "fbpic/" + parts[0] + ".png";
                res.ResultDictionary["data"] = data;
                res.Texture = new Texture2D(100, 100);
            }
            else
            {
                res.Error = "Unknown path: " + path;
            }
            if (callback != null) callback(res);
        }

        // The invite dialog: the signed-in user picks the test friend (or the given recipients).
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters,
                                      IEnumerable<string> excludeIds, int? maxRecipients, string data,
                                      string title, FacebookDelegate<IAppRequestResult> callback)
        {
            // The message, filters, excludeIds, maxRecipients, data and title arguments are
            // ignored here.
            StandInResult res = new StandInResult();
            if (!IsLoggedIn)
            {
                res.Cancelled = true;
            }
            else
            {
                s_requestCount++;
                res.ResultDictionary["request"] = (4000000 + s_requestCount).ToString();
                res.ResultDictionary["to"] = to != null ? new List<object>(to) : new List<object> { TestFriendId };
            }
            if (callback != null) callback(res);
        }

        public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription,
                                     Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
        {
            // Only linkName is used; toId, link, caption, description, picture and mediaSource are
            // ignored, and no share dialog shows.
            StandInResult res = new StandInResult();
            if (!IsLoggedIn)
            {
                res.Cancelled = true;
            }
            else
            {
                SharedFeeds.Add(linkName);
                res.ResultDictionary["id"] = TestUserId + "_" + SharedFeeds.Count;
            }
            if (callback != null) callback(res);
        }

        private static string QueryValue(string query, string key)
        {
            int q = query.IndexOf('?');
            if (q < 0) return string.Empty;
            foreach (string pair in query.Substring(q + 1).Split('&'))
            {
                if (pair.StartsWith(key + "=")) return pair.Substring(key.Length + 1);
            }
            return string.Empty;
        }
    }
}
