/*
 * Immutable post record that rejects a missing author or message when built, and derives a
 * shortened preview of the text on each read.
 */
namespace SocialMediaStream
{
    using System;
    using System.Drawing;

    public class SocialMediaEntry : ISocialMediaEntry
    {
        public SocialMediaEntry(Bitmap photo, string author, string message, DateTime timestamp, string url, string provider)
        {
            // Author and message must hold text; photo, url and provider are stored as given, null
            // included.
            if (string.IsNullOrEmpty(author))
            {
                throw new ArgumentException("String cannot be null or empty", "author");
            }

            if (string.IsNullOrEmpty(message))
            {
                throw new ArgumentException("String cannot be null or empty", "message");
            }

            Photo = photo;
            Author = author;
            Message = message;
            Timestamp = timestamp;
            Url = url;
            Provider = provider;
        }

        public Bitmap Photo { get; private set; }

        public string Author { get; private set; }

        public string Message { get; private set; }

        public string MessagePreview
        {
            get
            {
                // Long text is cut to 141 characters plus "..." so the preview is exactly 144: a
                // 200-character message yields 144, while one of exactly 144 is returned whole.
                // Message cannot be null here because the constructor refuses it.
                if (Message.Length > 144)
                {
                    return Message.Substring(0, 141) + "...";
                }

                return Message;
            }
        }

        public DateTime Timestamp { get; private set; }

        public string Url { get; private set; }

        public string Provider { get; private set; }
    }
}
