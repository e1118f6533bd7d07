/*
 * Collects the latest updates from a Facebook and a Twitter provider into one list, printing each
 * provider's count or its error message, then prints every gathered entry sorted by timestamp,
 * newest first.
 */
namespace SocialMediaStream.Example
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SocialMediaStream.Providers.Facebook;
    using SocialMediaStream.Providers.Twitter;

    /// <summary>
    /// Gathers the updates of every provider into one stream, newest first.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            var stream = new List<ISocialMediaEntry>();
            foreach (var provider in new ISocialMediaProvider[] { new FacebookProvider(), new TwitterProvider() })
            {
                // A provider that throws is reported and skipped, so the other provider's updates
                // are still printed.
                try
                {
                    // ToList runs the query once, inside the try, so the printed count and
                    // AddRange use the same entries.
                    var updates = provider.GetLast10Updates().ToList();
                    Console.WriteLine("{0}: {1} updates", provider.Name, updates.Count);
                    stream.AddRange(updates);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} failed: {1}", provider.Name, ex.Message);
                }
            }

            foreach (var entry in stream.OrderByDescending(entry => entry.Timestamp))
            {
                Console.WriteLine("{0} {1:u} {2}: {3} {4}", entry.Provider, entry.Timestamp, entry.Author, entry.MessagePreview, entry.Url);
            }
        }
    }
}
