/*
 * Acts as a COM-registered plugin for the host shell and forwards document name, caption and image
 * requests to an inner IPlugin, returning empty strings while none is loaded. The Console property
 * creates the inner plugin lazily through PluginLoader once a session context is present.
 * CloseDown tears it down on plugin closedown, info closedown or disconnection. The host first
 * calls CustomizeFrontEnd_UseCustomFrontEnd, which records how many items come before this
 * plugin's own. CustomizeFrontEnd_CustomFrontEndItem later uses that offset to map the host's item
 * number to this class's ProgId.
 */
using System;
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
        /// Number of front-end items this class adds, and the upper bound used when mapping item
        /// numbers back to a local index.
        /// </summary>
        private readonly int _numberCustomItems = 1;

        /// <summary>
        /// These bit flags are reported as both supported and enabled by GetInterfaceSafetyOptions.
        /// </summary>
        private const ObjectSafetyOptions m_options = ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER |
                                                      ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;

        /// <summary>
        /// Inner plugin, which stays null until the Console property loads it and is null again
        /// after CloseConsole.
        /// </summary>
        private IPlugin console;
        private IBBSessionContext sessionContext;
        private IBBShellHost reHost;
        /// <summary>
        /// Number of items the host already had before this plugin added its own, recorded in
        /// CustomizeFrontEnd_UseCustomFrontEnd.
        /// </summary>
        private int _startItemOffset;

        #region IBBPlugIn Members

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
            // Unloading is never vetoed, whether or not the shell itself is unloading.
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
            // This refers to the Console property below, not System.Console, so reading it may
            // load the inner plugin first.
            return Console.ValidForSystem();
        }
        #endregion

        public void CustomizeFrontEnd_CustomFrontEndItem(int customItem, ref string pluginProgId, ref object reserved)
        {
            // Converts the host's numbering to a 1-based local index. With an offset of 3, item 4
            // becomes 1 and gets this class's ProgId, while items 1 to 3 fall outside the range
            // and leave pluginProgId unchanged.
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
            // This must run before CustomizeFrontEnd_CustomFrontEndItem. With 3 items already
            // present, the offset becomes 3 and the host is told there are now 4.
            _startItemOffset = numCustomItems;
            useCustomFrontEnd = true;
            numCustomItems = numCustomItems + _numberCustomItems;
        }

        public void Authenticate(ref string serialNumber, ref string thirdPartyName)
        {
            // Both out parameters get the same string, built by joining the second char array
            // before the first.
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

        private IPlugin Console
        {
            get
            {
                // Loads at most once per session context: nothing is loaded without a context, and
                // an existing console is reused.
                if (console == null && sessionContext != null)
                {
                    var pluginLoader = new PluginLoader();
                    console = pluginLoader.LoadPlugin(sessionContext);
                }
                return console;
            }
        }

        private void CloseConsole()
        {
            if (console != null)
            {
                console.OnCloseDown();
                console = null;
            }
        }

        private void CloseDown()
        {
            // The console is closed before the context is cleared. Once the context is null, the
            // Console property returns null instead of loading again.
            CloseConsole();
            sessionContext = null;
        }

        #region Non-standard Members
        public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = (int)m_options;
            pdwEnabledOptions = (int)m_options;

            // Zero is reported whatever interface ID is passed in.
            return 0;
        }

        public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // The requested mask and options are ignored, and success is reported.
            return 0;
        }
        #endregion
    }
}
