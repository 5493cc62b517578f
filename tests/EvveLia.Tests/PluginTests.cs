/*
 * Tests the host side of the plug-in. The first two tests run PluginHost in process and check the
 * shell's calls it forwards. The version test compiles copies of the plug-in from its source into
 * temporary folders and runs the host in fresh AppDomains, each based on a copied host folder. The
 * constructor gives each test class instance its own empty XDG_CONFIG_HOME, under which per-user
 * versions are installed.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Blackbaud.PIA.RE7.BBInterfaces;
using Microsoft.CSharp;
using Xunit;

namespace EvveLia.Tests
{
    public class PluginTests
    {
        public PluginTests()
        {
            // An empty per-user folder, so only what a test installs there is found.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", NewFolder());
        }

        [Fact]
        public void ShowsThePluginInTheHostsFolderAndClosesIt()
        {
            var plugIn = (IBBPlugIn)new PluginHost();
            IBBShellHost host = new ShellHost();

            plugIn.OnInit(ref host);

            Assert.Equal("TorbeRaRE7Plugin", plugIn.PluginName());
            Assert.Equal("TorbeRaRE7Plugin", plugIn.HeaderCaption);
            Assert.True(File.Exists(plugIn.HeaderImage));
            // PluginMain puts its page beside its own assembly, which here is the copy in the
            // test's base folder.
            Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PluginMain.html"), plugIn.DocumentName);
            Assert.Equal(REShellDocumentTypes.redocHTMLPage, plugIn.DocumentType);

            object doc = File.ReadAllText(plugIn.DocumentName);
            plugIn.onLoad(ref doc);
            Assert.True(((IBBPlugInInfo)plugIn).ValidForSystem());

            // Starts true, so the assertion shows that OnQueryUnload wrote false and did not just
            // leave the value.
            var cancel = true;
            plugIn.OnQueryUnload(ref cancel, true);
            Assert.False(cancel);

            plugIn.OnClosedown();
            // After OnClosedown the name and document name come back as empty strings, not null.
            Assert.Equal("", plugIn.PluginName());
            Assert.Equal("", plugIn.DocumentName);
        }

        [Fact]
        public void PluginInfoInitAndInitWithoutIntentToLoadMakeItValidForSystem()
        {
            var info = (IBBPlugInInfo)new PluginHost();
            IBBSessionContext sc = new SessionContext();
            info.Init(ref sc);
            Assert.True(info.ValidForSystem());
            // A second PluginHost checks the OnInitWithoutIntentToLoad path on its own, without
            // Init having run on it.
            info.CloseDown();

            var pluginHost = new PluginHost();
            IBBShellHost host = new ShellHost();
            ((IBBPluginEx)pluginHost).OnInitWithoutIntentToLoad(ref host);
            Assert.True(((IBBPlugInInfo)pluginHost).ValidForSystem());
        }

        [Fact]
        public void LoadsTheNewestInstalledVersion()
        {
            // The test output is copied as the host's install, so the fresh domain loads
            // PluginHost from there and looks for versions beside it.
            var hostFolder = NewFolder();
            foreach (var file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(hostFolder, Path.GetFileName(file)));
            var hostVersions = Path.Combine(hostFolder, "versions");
            var userVersions = Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), "Blackbaud", "TorbeRaRE7Plugin", "versions");
            // Version 2 goes in both places and version 3 only per-user, so the newest is outside
            // the host folder.
            var newest = Path.Combine(userVersions, "3");
            InstallPlugin("2.0.0.0", Path.Combine(hostVersions, "2"));
            InstallPlugin("2.0.0.0", Path.Combine(userVersions, "2"));
            InstallPlugin("3.0.0.0", newest);
            // A second assembly only in the newest folder shows that the chosen version's folder
            // is also used to resolve the plug-in's dependencies.
            Compile(Path.Combine(newest, "PluginDependency.dll"), "public class PluginDependency {}");
            Directory.CreateDirectory(Path.Combine(userVersions, "empty"));
            // A zero-byte TorbeRaRE7Plugin.dll in an extra folder must be skipped without stopping
            // the lookup.
            File.WriteAllBytes(Path.Combine(userVersions, "empty", "TorbeRaRE7Plugin.dll"), new byte[0]);

            Assert.Equal(new[] { Path.Combine(newest, "PluginMain.html"), newest },
                InFreshDomain(hostFolder, shell => new[] { shell.DocumentName(), shell.DependencyFolder() }));

            // Of equal versions the one probed first wins: the host's versions before the per-user ones.
            Directory.Delete(newest, true);
            Assert.Equal(Path.Combine(hostVersions, "2", "PluginMain.html"), InFreshDomain(hostFolder, shell => shell.DocumentName()));

            Directory.Delete(hostVersions, true);
            Directory.Delete(userVersions, true);
            File.Delete(Path.Combine(hostFolder, "TorbeRaRE7Plugin.dll"));
            // With no versions and no plug-in assembly in the host folder, loading fails and the
            // exception reaches the shell's call.
            Assert.ThrowsAny<Exception>(() => InFreshDomain(hostFolder, shell => shell.DocumentName()));
        }

        /// <summary>
        /// Each run gets a new domain, because an assembly loaded into a domain stays there.
        /// Unloading in finally removes the domain even when run throws.
        /// </summary>
        private static T InFreshDomain<T>(string hostFolder, Func<Shell, T> run)
        {
            var domain = AppDomain.CreateDomain(hostFolder, null, new AppDomainSetup { ApplicationBase = hostFolder });
            try
            {
                // Shell derives from MarshalByRefObject, so this returns a proxy and run's calls
                // execute inside the new domain.
                return run((Shell)domain.CreateInstanceAndUnwrap(typeof(Shell).Assembly.FullName, typeof(Shell).FullName));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// CallerFilePath gives this source file's build-time path, and the plug-in's source folder
        /// is found two levels above its folder.
        /// </summary>
        private static void InstallPlugin(string version, string folder, [CallerFilePath] string testFile = "")
        {
            var source = Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "src", "TorbeRaRE7Plugin");
            // The extra source line sets the assembly version, which is what the test varies
            // between installs.
            Compile(Path.Combine(folder, "TorbeRaRE7Plugin.dll"), File.ReadAllText(Path.Combine(source, "PluginMain.cs")),
                "[assembly: System.Reflection.AssemblyVersion(\"" + version + "\")]");
            foreach (var file in new[] { "PluginMain.html", "Header.png" })
                File.Copy(Path.Combine(source, file), Path.Combine(folder, file));
        }

        private static void Compile(string output, params string[] sources)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(output));
            // References PluginHost's assembly, and any compile error fails the test through the
            // assertion.
            var options = new CompilerParameters(new[] { typeof(PluginHost).Assembly.Location }, output);
            Assert.False(new CSharpCodeProvider().CompileAssemblyFromSource(options, sources).Errors.HasErrors);
        }

        private static string NewFolder()
        {
            // A random name under the temp folder gives each call a new, empty folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }
    }

    /// <summary>
    /// The shell's part, in a fresh AppDomain whose base is the host's install folder.
    /// </summary>
    public class Shell : MarshalByRefObject
    {
        /// <summary>
        /// Created inside the fresh domain, so the plug-in lookup uses that domain's base folder.
        /// </summary>
        private readonly IBBPlugIn plugIn = new PluginHost();

        public string DocumentName()
        {
            IBBShellHost host = new ShellHost();
            plugIn.OnInit(ref host);
            return plugIn.DocumentName;
        }

        public string DependencyFolder()
        {
            // Loads by name, so the path shows which folder the domain resolved PluginDependency
            // from.
            return Path.GetDirectoryName(Assembly.Load("PluginDependency").Location);
        }
    }

    public class ShellHost : IBBShellHost
    {
        public IBBSessionContext SessionContext { get; } = new SessionContext();
    }

    public class SessionContext : IBBSessionContext
    {
    }
}
