/*
 * Resolves assemblies the runtime cannot find by loading them from this module's embedded manifest
 * resources. The module initializer hooks ResolveAssembly to AppDomain.AssemblyResolve once. Each
 * request first checks a cache of names that already failed, then the assemblies already loaded,
 * and then the embedded resource maps that the static constructor fills. Names that cannot be
 * found are cached so that later requests fail at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Threading;

namespace Costura
{    
    internal static class AssemblyLoader
    {
        /// <summary>
        /// A null culture maps to the empty string, so a name with no culture matches an assembly
        /// with the invariant culture.
        /// </summary>
        static string CultureToString(CultureInfo culture)
        {
            if (culture == null) return "";
            return culture.Name;
        }

        /// <summary>
        /// Matches by simple name and culture only, ignoring case, so an already loaded assembly
        /// satisfies the request whatever its version or public key token.
        /// </summary>
        static Assembly ReadExistingAssembly(AssemblyName name)
        {
            var currentDomain = AppDomain.CurrentDomain;
            var loadedAssemblies = currentDomain.GetAssemblies();

            foreach (var loadedAssembly in loadedAssemblies)
            {
                var loadedAssemblyName = loadedAssembly.GetName();

                if (string.Equals(loadedAssemblyName.Name, name.Name, StringComparison.InvariantCultureIgnoreCase)
                     && string.Equals(CultureToString(loadedAssemblyName.CultureInfo), CultureToString(name.CultureInfo), StringComparison.InvariantCultureIgnoreCase))
                {
                    return loadedAssembly;
                }
            }

            return null;
        }

        /// <summary>
        /// Copies in 81920-byte chunks until Read returns 0, which marks the end of the source.
        /// </summary>
        static void CopyTo(Stream source, Stream destination)
        {
            var buffer = new byte[81920];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) != 0)
                destination.Write(buffer, 0, read);
        }

        /// <summary>
        /// A resource name ending in ".compressed" is deflate data, which is inflated fully into
        /// memory and rewound to position 0 before it is returned. Any other name returns the raw
        /// manifest stream. None of the names registered in the static constructor ends in
        /// ".compressed".
        /// </summary>
        static Stream LoadStream(string fullName)
        {
            var current = Assembly.GetExecutingAssembly();

            if (fullName.EndsWith(".compressed"))
            {
                using (var gz = new DeflateStream(current.GetManifestResourceStream(fullName), CompressionMode.Decompress))
                {
                    var memoryStream = new MemoryStream();
                    CopyTo(gz, memoryStream);
                    memoryStream.Position = 0;
                    return memoryStream;
                }
            }

            return current.GetManifestResourceStream(fullName);
        }

        /// <summary>
        /// Returns null when the map has no entry for the key, and ReadFromEmbeddedResources takes
        /// that null as "not embedded".
        /// </summary>
        private static Stream LoadStream(Dictionary<string, string> resourceNames, string name)
        {
            return resourceNames.TryGetValue(name, out var resourceName) ? LoadStream(resourceName) : null;
        }

        /// <summary>
        /// Sizes the buffer from stream.Length and reads with a single call, so the stream must
        /// report its length.
        /// </summary>
        static byte[] ReadStream(Stream stream)
        {
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return buffer;
        }

        /// <summary>
        /// The lookup key is the lowercased simple name, prefixed with the culture for satellite
        /// assemblies. For example, "Foo.resources" with culture "fr" becomes "fr.foo.resources".
        /// The assembly is loaded together with its symbols when a pdb is mapped under the same
        /// key, and without them otherwise.
        /// </summary>
        static Assembly ReadFromEmbeddedResources(Dictionary<string, string> assemblyNames, Dictionary<string, string> symbolNames, AssemblyName requestedAssemblyName)
        {
            var name = requestedAssemblyName.Name.ToLowerInvariant();
            if (requestedAssemblyName.CultureInfo != null && !String.IsNullOrEmpty(requestedAssemblyName.CultureInfo.Name))
                name = requestedAssemblyName.CultureInfo.Name + "." + name;

            byte[] assemblyBytes;
            using (var stream = LoadStream(assemblyNames, name))
            {
                if (stream == null) return null;
                assemblyBytes = ReadStream(stream);
            }

            using (var stream = LoadStream(symbolNames, name))
            {
                if (stream != null)
                {
                    var symbolBytes = ReadStream(stream);
                    return Assembly.Load(assemblyBytes, symbolBytes);
                }
            }

            return Assembly.Load(assemblyBytes);
        }

        /// <summary>
        /// The order is: known failures, then loaded assemblies, then embedded resources. The lock
        /// guards nullCache because AssemblyResolve can be raised on several threads at once.
        /// </summary>
        public static Assembly ResolveAssembly(object sender, ResolveEventArgs e)
        {
            lock (nullCacheLock)
            {
                if (nullCache.ContainsKey(e.Name))
                    return null;
            }

            var requestedAssemblyName = new AssemblyName(e.Name);

            var existingAssembly = ReadExistingAssembly(requestedAssemblyName);
            if (existingAssembly != null) return existingAssembly;

            var assembly = ReadFromEmbeddedResources(assemblyNames, symbolNames, requestedAssemblyName);
            if (assembly == null)
            {
                lock (nullCacheLock)
                {
                    // The failure is recorded before the retargetable fallback, so a repeated
                    // request skips both the resource lookup and the fallback.
                    nullCache[e.Name] = true;
                }

                // A retargetable name falls back to a normal Assembly.Load by name, letting the
                // runtime bind it to its own version.
                if ((requestedAssemblyName.Flags & AssemblyNameFlags.Retargetable) != 0)
                {
                    return Assembly.Load(requestedAssemblyName);
                }
            }

            return assembly;
        }

        /// <summary>
        /// nullCache acts as a set of requested full names that failed to resolve; its bool values
        /// are never read.
        /// </summary>
        static object nullCacheLock = new object();
        static Dictionary<string, bool> nullCache = new Dictionary<string, bool>();

        /// <summary>
        /// Both maps are keyed by lowercased simple name, optionally prefixed with a culture, and
        /// point to manifest resource names.
        /// </summary>
        static Dictionary<string, string> assemblyNames = new Dictionary<string, string>();
        static Dictionary<string, string> symbolNames = new Dictionary<string, string>();

        /// <summary>
        /// isAttached is 0 until Attach first runs and 1 afterwards.
        /// </summary>
        static int isAttached;

        /// <summary>
        /// Runs when the module loads. Interlocked.Exchange lets only the first call subscribe, so
        /// the handler is never added twice.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        public static void Attach()
        {
            if (Interlocked.Exchange(ref isAttached, 1) == 0)
            {
                AppDomain.CurrentDomain.AssemblyResolve += ResolveAssembly;
            }
        }
        
        /// <summary>
        /// Keys must be lowercase to match the keys that ReadFromEmbeddedResources builds. Entries
        /// with no symbol mapping load without a pdb.
        /// </summary>
        static AssemblyLoader()
        {
            assemblyNames.Add("lanlevia.click2cad.common", "costura.lanlevia.click2cad.common.dll");
            symbolNames.Add("lanlevia.click2cad.common", "costura.lanlevia.click2cad.common.pdb");
            assemblyNames.Add("lanlevia.click2cad.settings", "costura.lanlevia.click2cad.settings.dll");
            symbolNames.Add("lanlevia.click2cad.settings", "costura.lanlevia.click2cad.settings.pdb");
            assemblyNames.Add("commonservicelocator", "costura.commonservicelocator.dll");
            assemblyNames.Add("costura", "costura.costura.dll");
            assemblyNames.Add("galasoft.mvvmlight", "costura.galasoft.mvvmlight.dll");
            assemblyNames.Add("galasoft.mvvmlight.extras", "costura.galasoft.mvvmlight.extras.dll");
            symbolNames.Add("galasoft.mvvmlight.extras", "costura.galasoft.mvvmlight.extras.pdb");
            symbolNames.Add("galasoft.mvvmlight", "costura.galasoft.mvvmlight.pdb");
            assemblyNames.Add("galasoft.mvvmlight.platform", "costura.galasoft.mvvmlight.platform.dll");
            symbolNames.Add("galasoft.mvvmlight.platform", "costura.galasoft.mvvmlight.platform.pdb");
            assemblyNames.Add("mono.cecil", "costura.mono.cecil.dll");
            assemblyNames.Add("mono.cecil.mdb", "costura.mono.cecil.mdb.dll");
            assemblyNames.Add("mono.cecil.pdb", "costura.mono.cecil.pdb.dll");
            assemblyNames.Add("mono.cecil.rocks", "costura.mono.cecil.rocks.dll");
            assemblyNames.Add("newtonsoft.json", "costura.newtonsoft.json.dll");
            assemblyNames.Add("system.windows.interactivity", "costura.system.windows.interactivity.dll");
            assemblyNames.Add("systemwrapper", "costura.systemwrapper.dll");
        }
    }
}
