using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Blackbaud.PIA.RE7.BBInterfaces;
using Blackbaud.PIA.RE7.REVBAMT;
using System.Runtime.InteropServices;
using TorbeRaRE7PluginBase;

namespace EvveLia
{
    [ProgId("EvveLia.PluginHost")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public partial class PluginHost :
        IBBPlugIn,
        IBBPluginEx,
        IBBPlugInInfo,
        IBBMacroClass,
        _IBBMacroClass,
        IObjectSafety
    {
        /// <summary>
        /// This is the number of front-end items this host adds. Raising it means adding a matching
        /// case in CustomFrontEnd_CustomFrontEndItem.
        /// </summary>
        private readonly int _numberCustomItems = 1;

        private const ObjectSafetyOptions m_options = ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER |
                                                      ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;

        private IPlugin console;
        private IBBSessionContext sessionContext;
        private IBBShellHost reHost;
        private int _startItemOffset;

        #region IBBPlugIn Members

        /// <summary>
        /// Returns an empty string until the plug-in has been loaded, so the shell never receives a
        /// null BSTR from these properties.
        /// </summary>
        string IBBPlugIn.DocumentName => console == null ? "" : console.DocumentName;

        REShellDocumentTypes IBBPlugIn.DocumentType => REShellDocumentTypes.redocHTMLPage;

        string IBBPlugIn.HeaderCaption => console == null ? "" : console.ProductName;

        string IBBPlugIn.HeaderImage => console == null ? "" : console.HeaderImage;

        void IBBPlugIn.OnClosedown()
        {
            CloseDown();
        }

        void IBBPlugIn.OnQueryUnload(ref bool cancel, bool shellIsUnloading)
        {
            cancel = false;
        }

        string IBBPlugIn.PluginDescription()
        {
            return "";
        }

        string IBBPlugIn.PluginName()
        {
            return console == null ? "" : console.ProductName;
        }
        #endregion

        #region IBBPlugInInfo Members
        void IBBPlugInInfo.CloseDown()
        {
            CloseDown();
        }

        bool IBBPlugInInfo.ValidForSystem()
        {
            return Console.ValidForSystem();
        }
        #endregion

        public void CustomizeFrontEnd_CustomFrontEndItem(int customItem, ref string pluginProgId, ref object reserved)
        {
            // The application numbers custom items across every add-in, so the offset recorded in
            // UseCustomFrontEnd turns its index back into a local one starting at 1.
            customItem = customItem - _startItemOffset;

            if (customItem > 0 && customItem <= _numberCustomItems)
            {
                switch (customItem)
                {
                    case 1:
                        pluginProgId = "EvveLia.PluginHost";
                        break;
                }
            }
        }

        public void CustomizeFrontEnd_UseCustomFrontEnd(ref bool useCustomFrontEnd, ref bool replaceFrontEnd, ref int numCustomItems)
        {
            // The incoming count is the number of items other add-ins already registered. Ours
            // begin after that point, so with 3 existing items, our item arrives as 4.
            _startItemOffset = numCustomItems;
            useCustomFrontEnd = true;
            // Adds this host's items to the running total rather than replacing it, so other
            // add-ins' items keep their positions.
            numCustomItems = numCustomItems + _numberCustomItems;
        }

        public void Authenticate(ref string serialNumber, ref string thirdPartyName)
        {
            serialNumber = Authentication();
            thirdPartyName = Authentication();
        }

        public void OnConnection(REApplicationMT Application)
        {
        }

        public void OnDisconnection()
        {
            CloseDown();
        }

        private static string Authentication()
        {
            char[] chars = { 'H', 'O', 'L', 'D', 'E', 'R' };
            char[] chars2 = { 'P', 'L', 'A', 'C', 'E' };
            return new string(chars2) + new string(chars);
        }

        /// <summary>
        /// The plug-in is loaded lazily on first use, and only once a session context exists.
        /// Without a session context this returns null.
        /// </summary>
        private IPlugin Console
        {
            get
            {
                if (console == null && sessionContext != null)
                {
                    var pluginLoader = new PluginLoader();
                    console = pluginLoader.LoadPlugin(sessionContext);
                }
                return console;
            }
        }

        /// <summary>
        /// Calls OnCloseDown on the plug-in before dropping the reference. A later access to
        /// Console can then load a new instance.
        /// </summary>
        private void CloseConsole()
        {
            if (console != null)
            {
                console.OnCloseDown();
                console = null;
            }
        }

        /// <summary>
        /// Clearing the session context stops Console from reloading the plug-in after shutdown.
        /// </summary>
        private void CloseDown()
        {
            CloseConsole();
            sessionContext = null;
        }

        #region Non-standard Members
        /// <summary>
        /// Reports the same option set as both supported and enabled, whatever interface is asked
        /// about. The return value of 0 is S_OK.
        /// </summary>
        public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = (int)m_options;
            pdwEnabledOptions = (int)m_options;

            return 0;
        }

        /// <summary>
        /// Accepts any requested options without changing them and reports success.
        /// </summary>
        public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return 0;
        }
        #endregion
    }

    /// <summary>
    /// Finds every installed copy of the plug-in assembly and loads the one with the highest
    /// assembly version.
    /// </summary>
    internal class PluginLoader
    {
        private const string pluginFileNameWithNoExtension = "TorbeRaRE7Plugin";
        private const string pluginUiAssembly = "\\TorbeRaRE7Plugin.dll";
        private const string pluginTypeName = "TorbeRaRE7Plugin.PluginMain";
        private Dictionary<string, Version> foundVersionPaths;
        private static ResolveEventHandler resolver;
       
        internal PluginLoader()
        {
            var probingPaths = GetProbingPaths();
            foundVersionPaths = CollectFoundVersionPaths(probingPaths);
        }

        /// <summary>
        /// Probing order is the host's own folder, then its versions subfolders, then the per-user
        /// versions folders. The order only matters for ties, because selection is by version.
        /// </summary>
        private static List<string> GetProbingPaths()
        {
            var probingPaths = new List<string>();


            //the some dir we think we are in
            var assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            probingPaths.Add(assemblyDirectory);

            //the versions folder we may be in
            var localVersionsDirectory = assemblyDirectory + "\\versions";
            if (Directory.Exists(localVersionsDirectory)) probingPaths.AddRange(Directory.GetDirectories(localVersionsDirectory));

            //the plugin specific versions dir
            var installVersionsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                              @"\Blackbaud\TorbeRaRE7Plugin\versions";
            if (Directory.Exists(installVersionsDirectory)) probingPaths.AddRange(Directory.GetDirectories(installVersionsDirectory));
            return probingPaths;
        }

        /// <summary>
        /// Maps each found assembly path to its version. Folders without the assembly are skipped,
        /// and so are files whose version cannot be read.
        /// </summary>
        private static Dictionary<string, Version> CollectFoundVersionPaths(IEnumerable<string> paths)
        {
            var foundVersionPaths = new Dictionary<string, Version>();

            foreach (var path in paths)
            {
                var assemblyPath = path + pluginUiAssembly;
                if (File.Exists(assemblyPath))
                    try
                    {
                        var assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
                        foundVersionPaths[assemblyPath] = assemblyName.Version;
                    }
                    catch (Exception e) when (e is FileLoadException || e is BadImageFormatException)
                    {
                        //The file exists but is no readable assembly (a file with zero bytes, say): skip it.
                    }
            }

            return foundVersionPaths;
        }

        //Enables dependency loading for our plugin from different directories. Otherwise we get issues around the GAC
        internal IPlugin LoadPlugin(IBBSessionContext sc)
        {
            // If no copy was found, this is null and LoadFrom throws.
            var assemblyPath = GetLatestVersionAssemblyPath();
            var assembly = Assembly.LoadFrom(assemblyPath);

            // The resolver an earlier load attached is detached first, so only this loader's stays.
            AppDomain.CurrentDomain.AssemblyResolve -= resolver;
            resolver = ResolveAssembly;
            AppDomain.CurrentDomain.AssemblyResolve += resolver;
            var pluginClassType = assembly.GetType(pluginTypeName);            
            var iPlugin = (IPlugin) Activator.CreateInstance(pluginClassType);

            return iPlugin;
        }

        /// <summary>
        /// Picks the highest version. For equal versions, the stable sort keeps probing order, so
        /// the earlier path wins. Returns null when nothing was found.
        /// </summary>
        private string GetLatestVersionAssemblyPath()
        {
            return (from versionPath in foundVersionPaths
                orderby versionPath.Value descending
                select versionPath.Key).FirstOrDefault();
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            var assemblyName = e.Name.Split(',')[0].Trim();
            var rootPath = Path.GetDirectoryName(GetLatestVersionAssemblyPath());
            var expectedAssemblyPath = Path.Combine(rootPath, assemblyName) + ".dll";

            if (File.Exists(expectedAssemblyPath))
                try
                {
                    return Assembly.LoadFrom(expectedAssemblyPath);
                }
                catch (Exception)
                {
                }
            // Returning null lets the runtime keep trying other resolvers or fail the load
            // normally.
            return null;
        }
    }
}
