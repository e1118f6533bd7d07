// Stand-in for the Facebook C# SDK: only the members FacebookProvider calls. Get is a real Graph API
// request; sign-in is Facebook's service, so FacebookAuthenticationResult only reads the redirect URL.
namespace Facebook
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Web;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class JsonObject : Dictionary<string, object>
    {
    }

    public class JsonArray : List<object>
    {
    }

    public class FacebookSession
    {
        public string AccessToken { get; set; }
    }

    public class FacebookApp
    {
        public FacebookSession Session { get; set; }

        public bool IsAuthenticated
        {
            get { return Session != null; }
        }

        public object Get(string path)
        {
            // The Graph base URL can be moved with the FACEBOOK_GRAPH_URL environment variable,
            // which the tests point at a local server; the Facebook SDK has no such variable.
            var graphUrl = Environment.GetEnvironmentVariable("FACEBOOK_GRAPH_URL") ?? "https://graph.facebook.com/";
            var url = graphUrl + path + (path.Contains("?") ? "&" : "?") + "access_token=" + Uri.EscapeDataString(Session.AccessToken);
            using (var client = new WebClient())
            using (var reader = new JsonTextReader(new StringReader(client.DownloadString(url))) { DateParseHandling = DateParseHandling.None })
            {
                return Convert(JToken.ReadFrom(reader));
            }
        }

        private static object Convert(JToken token)
        {
            if (token is JObject)
            {
                var result = new JsonObject();
                foreach (var property in (JObject)token)
                {
                    result[property.Key] = Convert(property.Value);
                }

                return result;
            }

            if (token is JArray)
            {
                var result = new JsonArray();
                result.AddRange(token.Select(Convert));
                return result;
            }

            return ((JValue)token).Value;
        }
    }

    public class FacebookAuthenticationResult
    {
        private string _accessToken;
        private string _error;

        public bool IsSuccess
        {
            get { return _accessToken != null && _error == null; }
        }

        public static bool TryParse(Uri url, out FacebookAuthenticationResult result)
        {
            var values = HttpUtility.ParseQueryString(url.Query + "&" + url.Fragment.TrimStart('#'));
            result = new FacebookAuthenticationResult { _accessToken = values["access_token"], _error = values["error"] };
            return result._accessToken != null || result._error != null;
        }

        public FacebookSession ToSession()
        {
            return new FacebookSession { AccessToken = _accessToken };
        }
    }
}
