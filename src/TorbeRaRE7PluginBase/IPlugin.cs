using Blackbaud.PIA.RE7.BBInterfaces;

namespace TorbeRaRE7PluginBase
{
    /// <summary>
    /// The contract between the host and the plug-in it loads: PluginHost passes the shell's calls
    /// on through these members. The plug-in's assembly references this one.
    /// </summary>
    public interface IPlugin
    {
        string DocumentName { get; }

        string ProductName { get; }

        string HeaderImage { get; }

        void OnInit(ref IBBShellHost host);

        void OnLoad(ref object doc);

        void OnPluginInfoInit(IBBSessionContext sc);

        bool ValidForSystem();

        void OnCloseDown();
    }
}
