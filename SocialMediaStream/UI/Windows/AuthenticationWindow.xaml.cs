/*
 * Dialog that shows a web page in an embedded browser and, after each page finishes loading,
 * passes its address and body HTML to the caller's callback. When the callback returns true the
 * dialog result is set, which ends the dialog; closing the window drops the callback and
 * unsubscribes from the browser.
 */
namespace SocialMediaStream.UI.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Navigation;

    using Catel.Windows;

    using mshtml;

    /// <summary>
    /// Interaction logic for AuthenticationWindow.xaml
    /// </summary>
    public partial class AuthenticationWindow : DataWindow
    {
        private Func<string, string, bool> _callbackDelegate;

        public AuthenticationWindow(string url, Func<string, string, bool> callbackDelegate)
            : this(new Uri(url), callbackDelegate)
        {
        }

        public AuthenticationWindow(Uri url, Func<string, string, bool> callbackDelegate)
            : base(DataWindowMode.Custom)
        {
            if (callbackDelegate == null)
            {
                throw new ArgumentNullException("callbackDelegate");
            }
            
            InitializeComponent();

            _callbackDelegate = callbackDelegate;
            // The handler is attached before Source is set so the first page load is reported too.
            webBrowser.LoadCompleted += OnWebBrowserLoadCompleted;
            webBrowser.Source = url;
        }

        private void OnWebBrowserLoadCompleted(object sender, NavigationEventArgs e)
        {
            if (e.Uri != null)
            {
                // Stays empty if the document cannot be read or has no body, so the callback then
                // receives an empty string.
                string contents = string.Empty;

                // We need to wrap it in an exception, because .GetDocumentText fails. This does work though
                try
                {
                    var mshtmlDocument = (HTMLDocumentClass)webBrowser.Document;
                    if (mshtmlDocument.body != null)
                    {
                        contents = mshtmlDocument.body.innerHTML;
                    }
                }
                catch (Exception)
                {
                }

                if (_callbackDelegate.Invoke(e.Uri.ToString(), contents))
                {
                    // Setting DialogResult closes a window opened with ShowDialog; a false return
                    // keeps the browser open for the next page.
                    DialogResult = true;
                }
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            _callbackDelegate = null;
            webBrowser.LoadCompleted -= OnWebBrowserLoadCompleted;
        }
    }
}
