/*
 * Read-only shape of one social network post: author, text, shortened preview, time, link, photo
 * and source network.
 */
namespace SocialMediaStream
{
    using System;
    using System.Drawing;

    public interface ISocialMediaEntry
    {
        Bitmap Photo { get; }

        string Author { get; }

        string Message { get; }

        string MessagePreview { get; }

        DateTime Timestamp { get; }

        string Url { get; }

        string Provider { get; }
    }
}
