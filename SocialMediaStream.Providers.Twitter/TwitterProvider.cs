/*
 * Fetches the ten latest tweets from the friends timeline and turns them into social media
 * entries, authorizing the account first when needed. GetLast10Updates calls Connect, which, when
 * no access token is held, gets a request token and shows an authentication window that passes
 * pages to ValidateLogin. ValidateLogin reads a PIN from the page source and exchanges it, with
 * the stored request token, for an access token that authenticates the service. The access token
 * stays on the instance, so later calls skip the window. Failures are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using SocialMediaStream.UI.Windows;
using TweetSharp;
namespace SocialMediaStream.Providers.Twitter
{
    public class TwitterProvider : SocialMediaProviderBase
    {
        private const string ConsumerKey = "YOUR_CONSUMER_KEY";
        private const string ConsumerSecret = "YOUR_CONSUMER_SECRET";
        private const string RequestTokenUrl = "https://twitter.com/oauth/request_token";
        private const string AccessTokenUrl = "https://twitter.com/oauth/access_token";
        private const string AuthorizeUrl = "https://twitter.com/oauth/authorize";

        /// <summary>
        /// Set by Connect and read by ValidateLogin, so Connect must run before any PIN exchange.
        /// </summary>
        private OAuthRequestToken _requestToken;
        /// <summary>
        /// Stays null until ValidateLogin succeeds; its presence alone decides whether Connect
        /// shows the window again.
        /// </summary>
        private OAuthAccessToken _accessToken;

        private readonly TwitterService _twitterService = new TwitterService(ConsumerKey, ConsumerSecret);

        public TwitterProvider() : base("Twitter")
        {
        }

        private bool HasAccessToken {
            get {
                return _accessToken != null;
            }
        }
        
        public override IEnumerable<ISocialMediaEntry> GetLast10Updates()
        {
            var statusList = new List<ISocialMediaEntry>();

            // When authorization fails or is cancelled, the list comes back empty rather than
            // null.
            if(Connect()) {
                try
                {
                    var results = _twitterService.ListTweetsOnFriendsTimeline(10);

                    foreach (var result in results)
                    {
                        var entry = ConvertTwitterStatusToSocialMediaEntry(result);
                        // Entries that convert to null are skipped rather than added.
                        if (entry != null)
                        {
                            statusList.Add(entry);
                        }
                    }
                }
                catch(Exception ex)
                {
                    //at this level, just log that there's nothing to do, no need to throw
                    Log.Error(ex);
                }
            }
            
            return statusList;
        }

        private ISocialMediaEntry ConvertTwitterStatusToSocialMediaEntry(TwitterStatus entryAsTwitterStatus)
        {
            var pic = GetBitmapFromUrl(entryAsTwitterStatus.Author.ProfileImageUrl);
            var userName = entryAsTwitterStatus.Author.ScreenName;
            var entryValue = entryAsTwitterStatus.Text;
            var posted = entryAsTwitterStatus.CreatedDate;
            var linkUrl = string.Format("http://www.twitter.com/{0}", entryAsTwitterStatus.User.ScreenName);
            return new SocialMediaEntry(pic, userName, entryValue, posted, linkUrl, Name);
        }

        private bool Connect()
        {
            if (!HasAccessToken)
            {
                try
                {
                    _requestToken = _twitterService.GetRequestToken();
                    var uri = _twitterService.GetAuthenticationUrl(_requestToken);

                    var twitterAuthWindow = new AuthenticationWindow(uri.ToString(), ValidateLogin);
                    // ShowDialog returns a nullable bool, and a null result counts as not
                    // connected.
                    return twitterAuthWindow.ShowDialog() ?? false;
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                    return false;
                }
            }

            return true;
        }

        private bool ValidateLogin(string url, string source)
        {
            if (url.ToLower().StartsWith("https://api.twitter.com/oauth/"))
            {
                try
                {
                    // The source is lowercased so the marker and closing tag match regardless of
                    // case.
                    source = source.ToLower();
                    if (source.Contains("<div id=oauth_pin>"))
                    {
                        // For a source containing "<div id=oauth_pin> 1234 </div>", pinStart lands
                        // just past the marker, pinEnd at the next "</div>", and Trim yields
                        // "1234".
                        int pinStart = source.IndexOf("<div id=oauth_pin>") + "<div id=oauth_pin>".Length;
                        int pinEnd = source.IndexOf("</div>", pinStart);
                        string pin = source.Substring(pinStart, pinEnd - pinStart).Trim();

                        _accessToken = _twitterService.GetAccessToken(_requestToken, pin);
                        _twitterService.AuthenticateWith(_accessToken.Token, _accessToken.TokenSecret);
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    Log.Error(ex);
                    return false;
                }
            }

            // Returns false when the URL lacks the prefix or the page has no PIN marker.
            return false;
        }
    }
}
