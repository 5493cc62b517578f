// A stand-in for the RE7 application (its shell and its macro engine), which cannot run here. It does the
// application's part only: it creates the add-in by its ProgId, as the application does, and calls it
// through the application's interfaces. Its build output is an install of the host and the plug-in.
using System;
using System.IO;
using Blackbaud.PIA.RE7.BBInterfaces;
using Blackbaud.PIA.RE7.REVBAMT;
using EvveLia;
using Microsoft.VisualBasic;

namespace RE7
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // The macro engine
            var addIn = (IBBMacroClass)Interaction.CreateObject("EvveLia.PluginHost");
            addIn.OnConnection(new Application());
            string serialNumber = null, thirdPartyName = null;
            addIn.Authenticate(ref serialNumber, ref thirdPartyName);
            Console.WriteLine("Authenticate: serial number " + (string.IsNullOrEmpty(serialNumber) ? "missing" : "given") +
                              ", third-party name " + (string.IsNullOrEmpty(thirdPartyName) ? "missing" : "given"));
            bool useCustomFrontEnd = false, replaceFrontEnd = false;
            var numCustomItems = args.Length > 0 ? int.Parse(args[0]) : 0;
            addIn.CustomizeFrontEnd_UseCustomFrontEnd(ref useCustomFrontEnd, ref replaceFrontEnd, ref numCustomItems);
            Console.WriteLine("UseCustomFrontEnd: " + useCustomFrontEnd + ", items: " + numCustomItems);
            var progId = "";
            for (var customItem = 1; customItem <= numCustomItems; customItem++)
            {
                var pluginProgId = "";
                object reserved = null;
                addIn.CustomizeFrontEnd_CustomFrontEndItem(customItem, ref pluginProgId, ref reserved);
                Console.WriteLine("Item " + customItem + ": " + pluginProgId);
                if (pluginProgId != "") progId = pluginProgId;
            }

            // The shell, for the ProgId it got
            var plugIn = (IBBPlugIn)Interaction.CreateObject(progId);
            var info = (IBBPlugInInfo)plugIn;
            IBBSessionContext sc = new SessionContext();
            info.Init(ref sc);
            Console.WriteLine("ValidForSystem: " + info.ValidForSystem());
            info.CloseDown();
            IBBShellHost host = new ShellHost();
            ((IBBPluginEx)plugIn).OnInitWithoutIntentToLoad(ref host);
            plugIn.OnInit(ref host);
            Console.WriteLine("PluginName: " + plugIn.PluginName());
            Console.WriteLine("HeaderCaption: " + plugIn.HeaderCaption);
            Console.WriteLine("HeaderImage: " + plugIn.HeaderImage);
            Console.WriteLine("DocumentType: " + plugIn.DocumentType);
            Console.WriteLine("DocumentName: " + plugIn.DocumentName);
            object doc = File.ReadAllText(plugIn.DocumentName);
            plugIn.onLoad(ref doc);
            var cancel = true;
            plugIn.OnQueryUnload(ref cancel, true);
            Console.WriteLine("OnQueryUnload cancel: " + cancel);
            plugIn.OnClosedown();
            Console.WriteLine("PluginName after OnClosedown: '" + plugIn.PluginName() + "'");
            var iid = typeof(IBBPlugIn).GUID;
            ((IObjectSafety)plugIn).GetInterfaceSafetyOptions(ref iid, out var supported, out var enabled);
            Console.WriteLine("IObjectSafety supported: " + supported + ", enabled: " + enabled);
            addIn.OnDisconnection();
        }
    }

    internal class Application : REApplicationMT
    {
    }

    internal class SessionContext : IBBSessionContext
    {
    }

    internal class ShellHost : IBBShellHost
    {
        public IBBSessionContext SessionContext { get; } = new SessionContext();
    }
}
