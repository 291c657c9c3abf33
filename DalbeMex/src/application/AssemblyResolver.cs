/*
 * Loads libraries embedded as resources when normal probing fails. init must run first: it builds
 * the shared cache keyed by "Name.dll", seeds it with the entry assembly and this assembly, and
 * hooks AssemblyResolve. Each miss is answered from the cache or by scanning every cached
 * assembly's resources, so loaded libraries can supply their own embedded dependencies.
 */
using System;
using System.Reflection;
using System.Collections.Generic;

namespace DalbeMex.application {
    public class AssemblyResolver {

        private static Dictionary<string, Assembly> assemblyList;

        public static void init() {
            assemblyList = new Dictionary<string, Assembly>();
            addAssembly(Assembly.GetEntryAssembly());
            addAssembly(Assembly.GetExecutingAssembly());
            AppDomain.CurrentDomain.AssemblyResolve += AssemblyResolveEvent;
        }

        public static void addAssembly(Assembly asm) {
            string name = asm.GetName().Name + ".dll";
            if (!assemblyList.ContainsKey(name)) {
                assemblyList.Add(name, asm);
            }
        }

        private static Assembly AssemblyResolveEvent(Object sender, ResolveEventArgs args) {
            Assembly asm = null;
            var resourceName = new AssemblyName(args.Name).Name + ".dll";

            if (assemblyList.ContainsKey(resourceName)) {
                asm = assemblyList[resourceName];
            } else {
                foreach (var entry in assemblyList.Values) {
                    asm = resolve(entry, resourceName);
                    if (asm != null) {
                        // addAssembly changes the dictionary being enumerated, so the break right
                        // after it is required to avoid an InvalidOperationException.
                        addAssembly(asm);
                        break;
                    }
                }
            }

            return asm;
        }

        private static Assembly resolve(Assembly searchIn, String resourceName) {

            Assembly asm = null;

            var names = searchIn.GetManifestResourceNames();
            // Matches by suffix, so "lib.Foo.dll" is found for "Foo.dll", and the first match
            // wins.
            var resourceKey = Array.Find(names, element => element.EndsWith(resourceName));

            if (resourceKey != null) {

                using (var stream = searchIn.GetManifestResourceStream(resourceKey)) {
                    byte[] assemblyData = new byte[stream.Length];
                    stream.Read(assemblyData, 0, assemblyData.Length);

                    asm = Assembly.Load(assemblyData);
                }
            }

            return asm;
        }
    }
}
