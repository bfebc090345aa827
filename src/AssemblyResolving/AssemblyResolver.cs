using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Collections;
using System.Security.Cryptography;
namespace AssemblyResolving
{
    /// <summary>
    /// Resolves assembly requests first against assemblies already loaded in the domain, then
    /// against assemblies embedded as manifest resources of this assembly.
    /// </summary>
    class AssemblyResolver
    {
        private static Hashtable cache = new Hashtable();
        private static bool hooked = false;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HookAssemblyResolve()
        {
            // Later calls do nothing, so the handler is attached to the domain at most once.
            if (!hooked)
            {
                hooked = true;
                AppDomain domain = AppDomain.CurrentDomain;
                domain.AssemblyResolve += new ResolveEventHandler(OnAssemblyResolve);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Resolution is serialized, so two threads cannot load the same name twice or both Add
            // the same key, which Hashtable.Add would reject.
            lock (cache)
            {
                string fullName = args.Name.Trim();
                object cached = cache[fullName];
                if (cached == null)
                {
                    try
                    {
                        string shortName = GetShortName(fullName);
                        Assembly[] loaded = AppDomain.CurrentDomain.GetAssemblies();
                        // Only the short name is compared, ignoring case, so any loaded version,
                        // culture or key with that name matches. These hits are not cached.
                        foreach (Assembly assembly in loaded)
                            if (assembly.GetName().Name.ToUpper() == shortName.ToUpper())
                                return assembly;
                    }
                    catch { }
                }
                if (cached == null)
                {
                    try
                    {
                        RSACryptoServiceProvider.UseMachineKeyStore = true;
                        string shortName = GetShortName(fullName);
                        byte[] nameBytes = Encoding.Unicode.GetBytes(shortName);
                        // The resource name depends only on the short name: a fixed prefix plus
                        // the Base64 of a hash of its UTF-16 bytes.
                        string resourceName = CipherHelpers.StringTable.GetString(18892) + Convert.ToBase64String(CipherHelpers.StringTable.HashAssemblyName(nameBytes));
                        Stream stream = typeof(AssemblyResolver).Assembly.GetManifestResourceStream(resourceName);
                        if (stream != null)
                        {
                            try
                            {
                                BinaryReader reader = new BinaryReader(stream);
                                reader.BaseStream.Position = 0;
                                byte[] data = new byte[stream.Length];
                                reader.Read(data, 0, data.Length);
                                reader.Close();
                                bool loadFromFile = false;
                                Assembly result = null;
                                try
                                {
                                    // If loading from bytes fails with these two exceptions, the
                                    // bytes are written to a temp file and loaded from that path
                                    // instead.
                                    result = Assembly.Load(data);
                                }
                                catch (System.IO.FileLoadException)
                                {
                                    loadFromFile = true;
                                }
                                catch (System.BadImageFormatException)
                                {
                                    loadFromFile = true;
                                }
                                if (loadFromFile)
                                {
                                    string folder = Path.Combine(Path.GetTempPath(), resourceName);
                                    string filePath = Path.Combine(folder, shortName + CipherHelpers.StringTable.GetString(18924));
                                    // A file left by an earlier run is reused as is and not
                                    // rewritten.
                                    if (!File.Exists(filePath))
                                    {
                                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                                        FileStream output = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                                        output.Write(data, 0, data.Length);
                                        output.Close();
                                    }
                                    result = Assembly.LoadFile(filePath);
                                    cache.Add(fullName, result);
                                }
                                else
                                {
                                    cache.Add(fullName, result);
                                }
                                return result;
                            }
                            catch { }
                        }
                    }
                    catch { }
                    // Null lets the runtime report its own load failure. Any exception above also
                    // ends here, and failures are not cached, so the next request retries.
                    return null;
                }
                else
                {
                    return (Assembly)cached;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetShortName(string name)
        {
            string result = name.Trim();
            int comma = result.IndexOf(',');
            if (comma >= 0) result = result.Substring(0, comma);
            return result;
        }

        public AssemblyResolver()
        {
        }
    }
}
