/*
 * Tests FacebookProvider's sign-in check and post conversion by calling its private members
 * through reflection, with the Graph API replaced by a LocalServer reached through
 * FACEBOOK_GRAPH_URL.
 */
namespace SocialMediaStream.Tests
{
    using System;
    using System.Reflection;

    using global::Facebook;

    using SocialMediaStream.Providers.Facebook;

    using Xunit;

    public class FacebookProviderTests
    {
        [Fact]
        public void ValidateLoginAcceptsOnlyASuccessfulSignIn()
        {
            var provider = new FacebookProvider();
            // Reads the private FacebookApp so the test can see whether a session was set.
            var app = (FacebookApp)typeof(FacebookProvider).GetField("_facebookApp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(provider);

            // A redirect that carries an error and a page that is not the sign-in result both give
            // false and leave the app without a session.
            Assert.False((bool)Private.Call(provider, "ValidateLogin", "http://www.facebook.com/connect/login_success.html?error=access_denied", string.Empty));
            Assert.False((bool)Private.Call(provider, "ValidateLogin", "http://www.facebook.com/profile.php?id=42", string.Empty));
            Assert.False(app.IsAuthenticated);

            // A token in the URL fragment is accepted and becomes the session's access token.
            Assert.True((bool)Private.Call(provider, "ValidateLogin", "http://www.facebook.com/connect/login_success.html#access_token=TOKEN&expires_in=0", string.Empty));
            Assert.True(app.IsAuthenticated);
            Assert.Equal("TOKEN", app.Session.AccessToken);
        }

        [Fact]
        public void ConvertsPostsThatHaveText()
        {
            string token = null;
            // The server records the access token of each request and answers the path /42, which
            // matches the from id of the test posts, with a link; every other path gets an empty
            // object.
            using (var server = new LocalServer((request, body) =>
            {
                token = request.QueryString["access_token"];
                return request.Url.AbsolutePath == "/42" ? "{\"id\":\"42\",\"link\":\"http://www.facebook.com/alice\"}" : "{}";
            }))
            {
                Environment.SetEnvironmentVariable("FACEBOOK_GRAPH_URL", server.Url);
                var provider = new FacebookProvider();
                Private.Call(provider, "ValidateLogin", "http://www.facebook.com/connect/login_success.html#access_token=TOKEN", string.Empty);

                var post = Post("message", "Hello");
                post["description"] = "About";
                var entry = (ISocialMediaEntry)Private.Call(provider, "ConvertJsonObjectToSocialMediaEntry", post);
                Assert.Equal("Alice", entry.Author);
                Assert.Equal("Hello", entry.Message);
                // created_time is 21:27:44 at offset +0000, so the timestamp converted to UTC must
                // be that same instant.
                Assert.Equal(new DateTime(2010, 8, 2, 21, 27, 44), entry.Timestamp.ToUniversalTime());
                Assert.Equal("http://www.facebook.com/alice", entry.Url);
                Assert.Equal("Facebook", entry.Provider);
                Assert.Equal("TOKEN", token);

                entry = (ISocialMediaEntry)Private.Call(provider, "ConvertJsonObjectToSocialMediaEntry", Post("description", "About"));
                Assert.Equal("About", entry.Message);
                // A post with only a story, and neither message nor description, gives null.
                Assert.Null(Private.Call(provider, "ConvertJsonObjectToSocialMediaEntry", Post("story", "Joined")));
            }
        }

        private static JsonObject Post(string key, string text)
        {
            return new JsonObject
            {
                { "from", new JsonObject { { "id", "42" }, { "name", "Alice" } } },
                { key, text },
                { "created_time", "2010-08-02T21:27:44+0000" }
            };
        }
    }
}
