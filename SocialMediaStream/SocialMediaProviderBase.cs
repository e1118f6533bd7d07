namespace SocialMediaStream
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Runtime.Serialization;

    using Catel.Data;

    /// <summary>
    /// The serialization constructor below lets Catel restore Name when a provider is deserialized.
    /// </summary>
    [Serializable]
    public abstract class SocialMediaProviderBase : DataObjectBase<SocialMediaProviderBase>, ISocialMediaProvider
    {
        /// <summary>
        /// Register the <see cref="Name"/> property so it is known in the class.
        /// </summary>
        public static readonly PropertyData NameProperty = RegisterProperty("Name", typeof(string), string.Empty);

        /// <summary>
        /// Initializes a new instance of the <see cref="SocialMediaProviderBase"/> class.
        /// </summary>
        /// <param name="providerName">Name of the provider.</param>
        protected SocialMediaProviderBase(string providerName)
        {
            // Name has a private setter, so this constructor and deserialization are the only
            // places it is set.
            Name = providerName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SocialMediaProviderBase"/> class.
        /// </summary>
        /// <param name="info"><see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context"><see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
        protected SocialMediaProviderBase(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets or sets the providers name.
        /// </summary>
        public string Name
        {
            get { return GetValue<string>(NameProperty); }
            private set { SetValue(NameProperty, value); }
        }

        /// <summary>
        /// Gets the last 10 updates
        /// </summary>
        public abstract IEnumerable<ISocialMediaEntry> GetLast10Updates();

        /// <summary>
        /// Any failure (bad URL, network error or data that is not an image) is logged and yields
        /// null. Callers must accept a missing photo, and SocialMediaEntry allows one.
        /// </summary>
        protected System.Drawing.Bitmap GetBitmapFromUrl(string url)
        {
            try
            {
                var request = WebRequest.Create(url);
                var response = request.GetResponse();

                using (var stream = response.GetResponseStream())
                {
                    // GDI+ reads the image from its stream for as long as the Bitmap lives, so it
                    // gets a copy in memory that outlives the response.
                    var memory = new System.IO.MemoryStream();
                    stream.CopyTo(memory);
                    memory.Position = 0;
                    return new System.Drawing.Bitmap(memory);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return null;
            }
        }
    }
}
