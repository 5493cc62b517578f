using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Blackbaud.PIA.RE7.BBInterfaces;
using TorbeRaRE7PluginBase;

namespace EvveLia
{
    internal class PluginLoader
    {
        private const string pluginFileNameWithNoExtension = "TorbeRaRE7Plugin";
        private const string pluginUiAssembly = @"\TorbeRaRE7Plugin.dll";
        private const string pluginTypeName = "TorbeRaRE7Plugin.PluginMain";
        private Dictionary<string, Version> foundVersionPaths;

        internal PluginLoader()
        {
            var probingPaths = GetProbingPaths();
            foundVersionPaths = CollectFoundVersionPaths(probingPaths);
        }

        private static List<string> GetProbingPaths()
        {
            var probingPaths = new List<string>();
            var hostassemblypath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            probingPaths.Add(hostassemblypath);

            var hostVersionsDir = hostassemblypath + @"\versions";
            if (Directory.Exists(hostVersionsDir))
            {
                probingPaths.AddRange(Directory.GetDirectories(hostVersionsDir));
            }

            var downloadedVersionsDir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Blackbaud\" + pluginFileNameWithNoExtension + @"\versions";
            if (Directory.Exists(downloadedVersionsDir))
            {
                probingPaths.AddRange(Directory.GetDirectories(downloadedVersionsDir));
            }

            return probingPaths;
        }

        private static Dictionary<string, Version> CollectFoundVersionPaths(IEnumerable<string> paths)
        {
            var versionPaths = new Dictionary<string, Version>();
            foreach (var path in paths)
            {
                var pluginUiPath = path + pluginUiAssembly;
                if (File.Exists(pluginUiPath))
                {
                    try
                    {
                        var pluginName = AssemblyName.GetAssemblyName(pluginUiPath);
                        versionPaths[pluginUiPath] = pluginName.Version;
                    }
                    catch (FileLoadException)
                    {
                        // the assembly has already been loaded. ignore
                    }
                }
            }
            return versionPaths;
        }

        internal IPlugin LoadPlugin(IBBSessionContext sc)
        {
            var pluginAssembly = Assembly.LoadFrom(GetLatestVersionAssemblyPath());
            AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;

            return (IPlugin)Activator.CreateInstance(pluginAssembly.GetType(pluginTypeName));
        }

        private string GetLatestVersionAssemblyPath()
        {
            return foundVersionPaths
                .OrderByDescending(versionPath => versionPath.Value)
                .Select(versionPath => versionPath.Key)
                .FirstOrDefault();
        }

        private Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            var item = e.Name.Split(',')[0].Trim();
            var path = Path.Combine(Path.GetDirectoryName(GetLatestVersionAssemblyPath()), item) + ".dll";
            if (File.Exists(path))
            {
                try
                {
                    return Assembly.LoadFrom(path);
                }
                catch (Exception)
                { }
            }
            return null;
        }
    }
}
