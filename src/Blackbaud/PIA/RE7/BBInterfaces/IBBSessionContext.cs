namespace Blackbaud.PIA.RE7.BBInterfaces
{
    /// <summary>
    /// The shell's session context. It is only handed on to the plug-in, so no member is declared.
    /// </summary>
    public interface IBBSessionContext
    {
    }
}
