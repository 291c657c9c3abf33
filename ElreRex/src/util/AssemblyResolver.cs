/*
 * Lets the runtime find assemblies that are embedded as manifest resources in assemblies already
 * known here. init() must run first: it creates the cache, seeds it with the entry and executing
 * assemblies and hooks AppDomain.AssemblyResolve. Each request is answered from the cache by
 * simple name plus .dll, ignoring version and culture, or else by searching the cached assemblies'
 * resources. A newly loaded assembly is cached, and its own resources are searched on later
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace ElreRex.util
{
    public class AssemblyResolver
    {
        static Dictionary<string, Assembly> assemblyList;

        public static void init()
        {
            assemblyList = new Dictionary<string, Assembly>();
            addAssembly(Assembly.GetEntryAssembly());
            addAssembly(Assembly.GetExecutingAssembly());
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEvent);
        }

        public static void addAssembly(Assembly asm)
        {
            string fileName = asm.GetName().Name + ".dll";
            if (!assemblyList.ContainsKey(fileName))
            {
                assemblyList.Add(fileName, asm);
            }
        }
        
        private static Assembly AssemblyResolveEvent(Object sender, ResolveEventArgs args) {
            Assembly assembly = null;
            // For a requested name of Foo, Culture=neutral, the key is Foo.dll.
            string resourceName = new AssemblyName(args.Name).Name + ".dll";

            if (assemblyList.ContainsKey(resourceName)) {
               assembly=assemblyList[resourceName];
            } else {
                foreach (Assembly asm in assemblyList.Values) {
                    assembly = resolve(asm, resourceName);
                    if (assembly != null) {
                        // Caching the result makes a repeated request return the same loaded
                        // instance.
                        addAssembly(assembly);
                        break;
                    }
                }
            }
            // null tells the runtime this handler found nothing.
            return assembly;
        }

        private static Assembly resolve(Assembly searchIn, string resourceName) {
            Assembly asm = null;
            // Takes the first resource whose name ends with the key, so a resource called
            // Lib.Foo.dll matches Foo.dll.
            string containedResource = Array.Find(searchIn.GetManifestResourceNames(), element => element.EndsWith(resourceName));
            if (containedResource != null) {
                using (Stream mem = searchIn.GetManifestResourceStream(containedResource)) {
                    Byte[] data = new Byte[mem.Length];
                    mem.Read(data, 0, data.Length);
                    asm = Assembly.Load(data);
                }
            }
            return asm;
        }
    }
}
