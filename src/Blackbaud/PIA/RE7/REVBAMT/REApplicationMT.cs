namespace Blackbaud.PIA.RE7.REVBAMT
{
    /// <summary>
    /// The macro engine's application object, passed to OnConnection. No member of it is called.
    /// </summary>
    public interface REApplicationMT
    {
    }
}
