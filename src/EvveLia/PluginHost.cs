using System;
using System.Runtime.InteropServices;
using Blackbaud.PIA.RE7.BBInterfaces;
using Blackbaud.PIA.RE7.REVBAMT;
using TorbeRaRE7PluginBase;

namespace EvveLia
{
    [ComVisible(true), ProgId("EvveLia.PluginHost"), ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class PluginHost : IBBPlugIn, IBBPluginEx, IBBPlugInInfo, IBBMacroClass, _IBBMacroClass, IObjectSafety
    {
        private IBBSessionContext sessionContext;
        private IBBShellHost reHost;
        private int _startItemOffset;
        private readonly int _numberCustomItems = 1;
        private ObjectSafetyOptions m_options =
  ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_CALLER |
  ObjectSafetyOptions.INTERFACESAFE_FOR_UNTRUSTED_DATA;
        #region IBBPlugIn Members

        string IBBPlugIn.DocumentName
        {
            get { return Console != null ? Console.DocumentName : ""; }
        }

        REShellDocumentTypes IBBPlugIn.DocumentType
        {
            get { return REShellDocumentTypes.redocHTMLPage; }
        }

        string IBBPlugIn.HeaderCaption
        {
            get { return Console != null ? Console.ProductName : ""; }
        }

        string IBBPlugIn.HeaderImage
        {
            get { return Console != null ? Console.HeaderImage : ""; }
        }

        void IBBPlugIn.OnClosedown()
        {
            CloseDown();
        }

        void IBBPlugIn.OnInit(ref IBBShellHost host)
        {
            reHost = host;
            sessionContext = reHost.SessionContext;
            Console.OnInit(ref reHost);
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
            return Console != null ? Console.ProductName : "";
        }

        void IBBPlugIn.onLoad(ref object doc)
        {
            CloseConsole();
            Console.OnInit(ref reHost);
            Console.OnLoad(ref doc);
        }

        void IBBPluginEx.OnInitWithoutIntentToLoad(ref IBBShellHost host)
        {
            sessionContext = host.SessionContext;
            Console.OnPluginInfoInit(sessionContext);
        }

        #endregion

        #region IBBPlugInInfo Members

        void IBBPlugInInfo.CloseDown()
        {
            CloseDown();
        }

        void IBBPlugInInfo.Init(ref IBBSessionContext sc)
        {
            Console.OnPluginInfoInit(sc);
        }

        bool IBBPlugInInfo.ValidForSystem()
        {
            return Console.ValidForSystem();
        }

        #endregion

        #region IBBMacroClass Members

        public void CustomizeFrontEnd_CustomFrontEndItem(int customItem, ref string pluginProgId, ref Object reserved)
        {
            customItem -= _startItemOffset;
            if (customItem > 0 && customItem <= _numberCustomItems)
            {
                switch (customItem)
                {
                    case 1:
                        {
                            pluginProgId = "EvveLia.PluginHost";
                            break;
                        }

                }
            }
        }

        public void CustomizeFrontEnd_UseCustomFrontEnd(ref bool useCustomFrontEnd, ref bool replaceFrontEnd,
                                                        ref int numCustomItems)
        {
            _startItemOffset = numCustomItems;
            useCustomFrontEnd = true;
            numCustomItems += _numberCustomItems;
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

        #endregion

        private static string Authentication()
        {
            var sb = new char[] { '-', 'K', 'E', 'Y' };
            return new string(new char[] { 'A', 'P', 'I' }) + new string(sb);
        }

        private IPlugin Console
        {
            get
            {
                if (console == null && sessionContext != null)
                {
                    var loader = new PluginLoader();
                    console = loader.LoadPlugin(sessionContext);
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
            CloseConsole();
            sessionContext = null;
        }

        public long GetInterfaceSafetyOptions(ref Guid iid, out int pdwSupportedOptions, out int pdwEnabledOptions)
        {
            pdwSupportedOptions = (int)m_options;
            pdwEnabledOptions = (int)m_options;
            return 0;
        }

        public long SetInterfaceSafetyOptions(ref Guid iid, int dwOptionSetMask, int dwEnabledOptions)
        {
            return 0;
        }
    }
}
