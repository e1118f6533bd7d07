/*
 * Contract for one social network source: a display name and its most recent posts.
 */
namespace SocialMediaStream
{
    using System.Collections.Generic;

    public interface ISocialMediaProvider
    {
        string Name { get; }

        IEnumerable<ISocialMediaEntry> GetLast10Updates();
    }
}
