// Stand-in for TweetSharp: only the members TwitterProvider calls, as plain requests to Twitter's REST
// API at TWITTER_API_URL. Signing OAuth requests belongs to Twitter's sign-in service and is left out.
namespace TweetSharp
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Web;

    using Newtonsoft.Json.Linq;

    public class OAuthRequestToken
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }

    public class OAuthAccessToken
    {
        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }

    public class TwitterUser
    {
        public string ScreenName { get; set; }

        public string ProfileImageUrl { get; set; }
    }

    public class TwitterStatus
    {
        public string Text { get; set; }

        public DateTime CreatedDate { get; set; }

        public TwitterUser User { get; set; }

        public TwitterUser Author
        {
            get { return User; }
        }
    }

    public class TwitterService
    {
        private readonly string _consumerKey;
        private string _token;

        /// <summary>
        /// The consumer secret is dropped and no request is signed here, whereas TweetSharp signs
        /// each request through OAuth with the consumer secret.
        /// </summary>
        public TwitterService(string consumerKey, string consumerSecret)
        {
            _consumerKey = consumerKey;
        }

        private static string ApiUrl
        {
            // The API base can be moved with the TWITTER_API_URL environment variable, which the
            // tests point at a local server; TweetSharp has no such variable.
            get { return Environment.GetEnvironmentVariable("TWITTER_API_URL") ?? "https://api.twitter.com/"; }
        }

        public OAuthRequestToken GetRequestToken()
        {
            var answer = HttpUtility.ParseQueryString(Send("oauth/request_token", string.Empty, true));
            return new OAuthRequestToken { Token = answer["oauth_token"], TokenSecret = answer["oauth_token_secret"] };
        }

        public Uri GetAuthenticationUrl(OAuthRequestToken requestToken)
        {
            return new Uri(ApiUrl + "oauth/authorize?oauth_token=" + Uri.EscapeDataString(requestToken.Token));
        }

        public OAuthAccessToken GetAccessToken(OAuthRequestToken requestToken, string verifier)
        {
            var parameters = "oauth_token=" + Uri.EscapeDataString(requestToken.Token) + "&oauth_verifier=" + Uri.EscapeDataString(verifier);
            var answer = HttpUtility.ParseQueryString(Send("oauth/access_token", parameters, true));
            return new OAuthAccessToken { Token = answer["oauth_token"], TokenSecret = answer["oauth_token_secret"] };
        }

        /// <summary>
        /// The token secret is ignored here; TweetSharp uses it to sign later requests.
        /// </summary>
        public void AuthenticateWith(string token, string tokenSecret)
        {
            _token = token;
        }

        public IEnumerable<TwitterStatus> ListTweetsOnFriendsTimeline(int count)
        {
            var answer = Send("1/statuses/friends_timeline.json", "count=" + count + "&oauth_token=" + Uri.EscapeDataString(_token), false);
            return JArray.Parse(answer).Select(status => new TwitterStatus
            {
                Text = (string)status["text"],
                CreatedDate = DateTime.ParseExact((string)status["created_at"], "ddd MMM dd HH:mm:ss zzz yyyy", CultureInfo.InvariantCulture),
                User = new TwitterUser { ScreenName = (string)status["user"]["screen_name"], ProfileImageUrl = (string)status["user"]["profile_image_url"] }
            }).ToList();
        }

        private string Send(string path, string parameters, bool post)
        {
            parameters += "&oauth_consumer_key=" + Uri.EscapeDataString(_consumerKey);
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                return post ? client.UploadString(ApiUrl + path, parameters) : client.DownloadString(ApiUrl + path + "?" + parameters);
            }
        }
    }
}
