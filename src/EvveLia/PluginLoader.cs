/*
 * Finds each TorbeRaRE7Plugin.dll in the executing assembly's folder, in that folder's versions
 * subfolders and in the per-user application-data versions subfolders. It reads each file's
 * assembly version and loads the newest file as an IPlugin. The constructor probes once, so
 * LoadPlugin and the resolver both choose from the same path-to-version map. LoadPlugin also
 * installs an AssemblyResolve handler that looks for missing dependencies beside the chosen plugin
 * assembly.
 */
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
        private const string pluginUiAssembly = "\\TorbeRaRE7Plugin.dll";
        private const string pluginTypeName = "TorbeRaRE7Plugin.PluginMain";
        /// <summary>
        /// Keyed by full assembly path, so the same version found in two folders gives two entries.
        /// </summary>
        private Dictionary<string, Version> foundVersionPaths;
        /// <summary>
        /// This field is static so that a later loader can detach the handler an earlier instance
        /// attached.
        /// </summary>
        private static ResolveEventHandler resolver;
       
        internal PluginLoader()
        {
            var probingPaths = GetProbingPaths();
            foundVersionPaths = CollectFoundVersionPaths(probingPaths);
        }

        private static List<string> GetProbingPaths()
        {
            var probingPaths = new List<string>();


            //the some dir we think we are in
            var assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            probingPaths.Add(assemblyDirectory);

            //the versions folder we may be in
            var localVersionsDirectory = assemblyDirectory + "\\versions";
            // Each subfolder, such as versions\2.1, becomes a probing path of its own.
            if (Directory.Exists(localVersionsDirectory)) probingPaths.AddRange(Directory.GetDirectories(localVersionsDirectory));

            //the plugin specific versions dir
            var installVersionsDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                                              @"\Blackbaud\TorbeRaRE7Plugin\versions";
            if (Directory.Exists(installVersionsDirectory)) probingPaths.AddRange(Directory.GetDirectories(installVersionsDirectory));
            return probingPaths;
        }

        private static Dictionary<string, Version> CollectFoundVersionPaths(IEnumerable<string> paths)
        {
            var foundVersionPaths = new Dictionary<string, Version>();

            foreach (var path in paths)
            {
                // pluginUiAssembly starts with a backslash, so a folder X gives
                // X\TorbeRaRE7Plugin.dll.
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
            var assemblyPath = GetLatestVersionAssemblyPath();
            // When nothing was found, the path is null, and Assembly.LoadFrom throws instead of
            // returning.
            var assembly = Assembly.LoadFrom(assemblyPath);

            // The resolver an earlier load attached is detached first, so only this loader's stays.
            AppDomain.CurrentDomain.AssemblyResolve -= resolver;
            resolver = ResolveAssembly;
            AppDomain.CurrentDomain.AssemblyResolve += resolver;
            // The type is looked up by its full name and created through its parameterless
            // constructor; the cast throws if that type does not implement IPlugin.
            var pluginClassType = assembly.GetType(pluginTypeName);            
            return (IPlugin) Activator.CreateInstance(pluginClassType);
        }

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
            // Returning null, including after a failed load, leaves the runtime to report the
            // assembly as not found.
            return null;
        }
    }
}
