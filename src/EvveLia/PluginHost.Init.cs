/*
 * Stores the shell host and its session context and passes each start-up call on to Console. The
 * two info paths store only the session context, not reHost.
 */
using Blackbaud.PIA.RE7.BBInterfaces;
using Blackbaud.PIA.RE7.REVBAMT;

namespace EvveLia
{
    public partial class PluginHost : IBBPlugIn, IBBPluginEx, IBBPlugInInfo, IBBMacroClass, _IBBMacroClass, IObjectSafety
    {
        #region IBBPlugIn Members

        void IBBPlugIn.OnInit(ref IBBShellHost host)
        {
            reHost = host;
            sessionContext = reHost.SessionContext;
            Console.OnInit(ref reHost);
        }

        void IBBPlugIn.onLoad(ref object doc)
        {
            // Calls CloseConsole, then re-inits Console with the reHost stored by OnInit, so
            // OnInit must run before onLoad.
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

        void IBBPlugInInfo.Init(ref IBBSessionContext sc)
        {
            sessionContext = sc;
            Console.OnPluginInfoInit(sc);
        }

        #endregion
    }
}
