/*
 * Fetches the signed-in user's Facebook news feed and turns up to ten of its posts into social
 * media entries. GetLast10Updates first calls Connect. When the shared FacebookApp has no
 * authenticated session, Connect builds an OAuth authorize query and shows an AuthenticationWindow
 * that hands URLs to ValidateLogin, and a successful parse stores the session on the FacebookApp.
 * The feed is then read and each post is converted, with posts lacking text skipped. Any error is
 * logged, and the entries collected so far are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SocialMediaStream.Providers.Facebook
{
    using global::Facebook;

    using SocialMediaStream.UI.Windows;

    public class FacebookProvider : SocialMediaProviderBase
    {

        #region Consts
        private const string AppId = "YOUR_APP_ID";
        private const string ApiKey = "YOUR_API_KEY";
        private const string Secret = "YOUR_APP_SECRET";
        private const string LoginUrlBase = "https://graph.facebook.com/oauth/authorize?";
        private const string SuccessUrl = "http://www.facebook.com/connect/login_success.html";
        private const string FailedUrl = "http://www.facebook.com/connect/login_failure.html";
        #endregion

        #region Members
        /// <summary>
        /// Shared by every call: ValidateLogin sets its Session, Connect checks IsAuthenticated,
        /// and both Get calls rely on it, so the login dialog appears only while IsAuthenticated is
        /// false.
        /// </summary>
        private readonly FacebookApp _facebookApp = new FacebookApp();
        #endregion

        #region Constructors

        public FacebookProvider()
            : base("Facebook") { }

        #endregion

        #region Methods
        public override IEnumerable<ISocialMediaEntry> GetLast10Updates()
        {
            var result = new List<ISocialMediaEntry>();

            try
            {
                if (!Connect())
                    return result;

                // Asks for 25 posts rather than 10 because posts without text are dropped, which
                // leaves room to still reach ten.
                var meHome = (JsonObject)this._facebookApp.Get("me/home?limit=25");
                var data = (JsonArray)meHome["data"];

                foreach (JsonObject entryAsJson in data)
                {
                    var entry = this.ConvertJsonObjectToSocialMediaEntry(entryAsJson);
                    if (entry != null)
                        result.Add(entry);
                    // Stops at ten; if the 25 posts hold fewer usable ones, the list is shorter.
                    if (result.Count == 10)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad cast or a missing key, ends the loop here. For
                // example, if the fourth post throws, the three entries already added are still
                // returned.
                Log.Error(ex, "Failed to get facebook updates");
            }

            return result;
        }

        private ISocialMediaEntry ConvertJsonObjectToSocialMediaEntry(JsonObject entryAsJson)
        {
            var id = ((JsonObject)entryAsJson["from"])["id"].ToString();
            var userImageUrl = string.Format("http://graph.facebook.com/{0}/picture", id);
            var image = GetBitmapFromUrl(userImageUrl);

            var userName = ((JsonObject)entryAsJson["from"])["name"].ToString();

            // A message is preferred over a description; with neither, null is returned and the
            // caller skips the post.
            var content = string.Empty;
            if (entryAsJson.ContainsKey("message"))
                content = entryAsJson["message"].ToString();
            else if (entryAsJson.ContainsKey("description"))
                content = entryAsJson["description"].ToString();
            else
                return null;

            // Uses the current culture's date rules; a value it can't read throws out to the
            // caller's catch.
            var date = DateTime.Parse(entryAsJson["created_time"].ToString());

            // One extra Graph request per converted post, used only to read the author's profile
            // link.
            var fromUser = (JsonObject)this._facebookApp.Get(id);
            var userProfileUrl = fromUser["link"].ToString();

            return new SocialMediaEntry(image, userName, content, date, userProfileUrl, this.Name);
        }

        private bool Connect()
        {
            if (!this._facebookApp.IsAuthenticated)
            {
                var parameters = new Dictionary<string, object>();
                parameters.Add("client_id", AppId);
                parameters.Add("redirect_uri", SuccessUrl);
                parameters.Add("cancel_uri", FailedUrl);
                parameters.Add("type", "user_agent");
                parameters.Add("display", "popup");
                parameters.Add("scope", "user_about_me,read_stream");
                
                // The comparison with LoginUrlBase puts "&" before every pair except the first, so
                // the result reads base + "client_id=…&redirect_uri=…" and so on.
                string url = LoginUrlBase;
                foreach (var parameter in parameters)
                {
                    if (url != LoginUrlBase)
                        url += "&";

                    url += string.Format("{0}={1}", parameter.Key, parameter.Value);
                }

                var authWindow = new AuthenticationWindow(url, this.ValidateLogin);
                var result = authWindow.ShowDialog();

                // ShowDialog returns a nullable bool; null counts as a failed login.
                return result.GetValueOrDefault();
            }

            return true;
        }

        /// <summary>
        /// Used by the window as its callback. It returns false when the URL doesn't parse as a
        /// Facebook auth result or reports failure, and only on success stores the session that
        /// later Get calls use.
        /// </summary>
        private bool ValidateLogin(string url, string source)
        {
            FacebookAuthenticationResult result;
            if (!FacebookAuthenticationResult.TryParse(new Uri(url), out result))
                return false;

            if (!result.IsSuccess)
                return false;

            this._facebookApp.Session = result.ToSession();
            return true;
        }
        #endregion
    }
}
