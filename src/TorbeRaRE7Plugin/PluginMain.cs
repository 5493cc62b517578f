/*
 * Acts as the loaded plug-in. It keeps the session context from either init path and the shell's
 * document from OnLoad, and it gives the paths to its page and header image. ValidForSystem is
 * true only while a session context is stored, so it is false before any init and after
 * OnCloseDown.
 */
using System.IO;
using Blackbaud.PIA.RE7.BBInterfaces;
using TorbeRaRE7PluginBase;

namespace TorbeRaRE7Plugin
{
    /// <summary>
    /// The plug-in that EvveLia's PluginLoader loads from the newest installed TorbeRaRE7Plugin.dll.
    /// Its page and header image are shipped beside the assembly.
    /// </summary>
    public class PluginMain : IPlugin
    {
        private IBBSessionContext sessionContext;

        public object Document { get; private set; }

        /// <summary>
        /// Takes the folder of the loaded assembly, so a copy loaded from a versions folder finds
        /// the page and image installed beside it.
        /// </summary>
        private static string InstallFolder => Path.GetDirectoryName(typeof(PluginMain).Assembly.Location);

        public string DocumentName => Path.Combine(InstallFolder, "PluginMain.html");

        public string ProductName => typeof(PluginMain).Assembly.GetName().Name;

        public string HeaderImage => Path.Combine(InstallFolder, "Header.png");

        public void OnInit(ref IBBShellHost host)
        {
            sessionContext = host.SessionContext;
        }

        public void OnLoad(ref object doc)
        {
            Document = doc;
        }

        public void OnPluginInfoInit(IBBSessionContext sc)
        {
            sessionContext = sc;
        }

        public bool ValidForSystem()
        {
            return sessionContext != null;
        }

        public void OnCloseDown()
        {
            sessionContext = null;
            Document = null;
        }
    }
}
