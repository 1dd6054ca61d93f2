// Stand-in for SHDocVw, Internet Explorer's interop types (IE is a renderer, not rebuilt here): the
// browser interface with the two new-window events that the courseware's forms hook.
namespace SHDocVw
{
    public delegate void DWebBrowserEvents2_NewWindow2EventHandler(ref object ppDisp, ref bool Cancel);

    public delegate void DWebBrowserEvents2_NewWindow3EventHandler(ref object ppDisp, ref bool Cancel,
        uint dwFlags, string bstrUrlContext, string bstrUrl);

    public interface WebBrowser
    {
        event DWebBrowserEvents2_NewWindow2EventHandler NewWindow2;
        event DWebBrowserEvents2_NewWindow3EventHandler NewWindow3;
    }
}
