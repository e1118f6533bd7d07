/*
 * Tests TwitterProvider's PIN sign-in and status conversion through reflection, with Twitter's API
 * replaced by a LocalServer reached through TWITTER_API_URL.
 */
namespace SocialMediaStream.Tests
{
    using System;
    using System.Reflection;

    using SocialMediaStream.Providers.Twitter;

    using TweetSharp;

    using Xunit;

    public class TwitterProviderTests
    {
        [Fact]
        public void ValidateLoginTradesThePinForAnAccessToken()
        {
            string received = null;
            // The server records the path and form body of each request and answers every request
            // with an access token pair.
            using (var server = new LocalServer((request, body) =>
            {
                received = request.Url.AbsolutePath + "?" + body;
                return "oauth_token=ACCESS&oauth_token_secret=SECRET";
            }))
            {
                Environment.SetEnvironmentVariable("TWITTER_API_URL", server.Url);
                var provider = new TwitterProvider();
                // A request token is placed in the private field so ValidateLogin has one to
                // trade.
                typeof(TwitterProvider).GetField("_requestToken", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(provider, new OAuthRequestToken { Token = "REQUEST", TokenSecret = "REQUEST_SECRET" });
                var page = "<DIV>Your PIN:</DIV><DIV id=oauth_pin>1234567</DIV>";

                // A PIN page at a URL other than the authorize page, and the authorize page
                // without a PIN, both give false and send no request.
                Assert.False((bool)Private.Call(provider, "ValidateLogin", "https://twitter.com/home", page));
                Assert.False((bool)Private.Call(provider, "ValidateLogin", "https://api.twitter.com/oauth/authorize", "<P>Sign in</P>"));
                Assert.Null(received);

                Assert.True((bool)Private.Call(provider, "ValidateLogin", "https://api.twitter.com/oauth/authorize", page));
                // The PIN from the oauth_pin element is sent as oauth_verifier together with the
                // request token.
                Assert.StartsWith("/oauth/access_token?oauth_token=REQUEST&oauth_verifier=1234567", received);
            }
        }

        [Fact]
        public void ConvertsAStatus()
        {
            var status = new TwitterStatus
            {
                Text = "Hello",
                CreatedDate = new DateTime(2008, 8, 27, 13, 8, 45),
                User = new TwitterUser { ScreenName = "alice", ProfileImageUrl = "file:///nonexistent/alice.png" }
            };

            var entry = (ISocialMediaEntry)Private.Call(new TwitterProvider(), "ConvertTwitterStatusToSocialMediaEntry", status);
            Assert.Equal("alice", entry.Author);
            Assert.Equal("Hello", entry.Message);
            Assert.Equal(status.CreatedDate, entry.Timestamp);
            // The URL is built from the screen name.
            Assert.Equal("http://www.twitter.com/alice", entry.Url);
            Assert.Equal("Twitter", entry.Provider);
        }
    }
}
