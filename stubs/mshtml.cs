// Stand-in for mshtml, Internet Explorer's document, which only a Windows host has: it compiles, nothing more.
namespace mshtml
{
    public interface IHTMLElement
    {
        string innerHTML { get; }
    }

    public class HTMLDocumentClass
    {
        public IHTMLElement body { get; set; }
    }
}
