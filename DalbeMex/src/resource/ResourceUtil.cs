/*
 * Resolves manifest resources embedded in an assembly from a slash-separated path and returns them
 * as a stream, text or bytes, or builds a WPF pack URI for them. Every accessor ends in
 * getStreamResource, which builds the manifest name; the object and Type overloads only choose the
 * assembly that declares that type. A missing resource gives null from the stream and byte
 * accessors but an exception from the text accessor.
 */
using DalbeMex.misc;
using System;
using System.IO;
using System.Reflection;

namespace DalbeMex.resource
{
    public class ResourceUtil
    {
        private static string ASSEMBLYNAME;
        /// <summary>
        /// Cached after the first read; until it is set, it is the name of the assembly containing
        /// this code.
        /// </summary>
        public static string AssemblyName {
            get
            {
                if(ASSEMBLYNAME == null) { ASSEMBLYNAME = Assembly.GetExecutingAssembly().GetName().Name; }
                return ASSEMBLYNAME;
            }
            set { ASSEMBLYNAME = value; }
        }

        public static string getStringResource(Assembly assembly, string resourceName)
        {
            string ret = "";
            try
            {
                // A missing resource yields a null stream, which the StreamReader rejects; that
                // error is wrapped with the resource and assembly names.
                ret = new StreamReader(getStreamResource(assembly, resourceName)).ReadToEnd();
            }
            catch (Exception e)
            {
                throw new Exception("Error getting StringResource (" + resourceName + ") from (" + assembly.GetName().Name + ")", e);
            }

            return ret;
        }

        public static string getStringResource(object asmObject, string resourceName)
        {
            return getStringResource(asmObject.GetType().Assembly, resourceName);
        }

        public static string getStringResource(Type classType, string resourceName)
        {
            return getStringResource(classType.Assembly, resourceName);
        }


        public static Stream getStreamResource(Assembly assembly, string resourceName)
        {
            Stream ret = null;

            string assemblyname = assembly.GetName().Name.Replace(' ', '_');
            // Example: assembly "My Tool" with "Resources/info.ico" gives
            // "My_Tool.Resources.info.ico", the dotted form in which embedded files are listed.
            string resName = assemblyname + "." + resourceName.Replace('/', '.');

            try
            {
                // Returns null, not an exception, when no resource has that name.
                ret = assembly.GetManifestResourceStream(resName);
            }
            catch (Exception e)
            {
                throw new Exception("Error getting StreamResource (" + resourceName + ") from (" + assemblyname + ")", e);
            }

            return ret;
        }

        public static Stream getStreamResource(object asmObject, string resourceName)
        {
            return getStreamResource(asmObject.GetType().Assembly, resourceName);
        }

        public static Stream getStreamResource(Type classType, string resourceName)
        {
            return getStreamResource(classType.Assembly, resourceName);
        }

        public static byte[] getByteArrayResource(Assembly assembly, string resourceName)
        {
            Stream stream = getStreamResource(assembly, resourceName);
            byte[] ret = null;
            // Stays null when the resource is missing, so callers get null rather than an empty
            // array.
            if (stream != null)
            {
                ret = StreamUtil.toByteArray(stream);
            }
            return ret;
        }

        public static byte[] getByteArrayResource(object asmObject, string resourceName)
        {
            return getByteArrayResource(asmObject.GetType().Assembly, resourceName);
        }

        public static byte[] getByteArrayResource(Type classType, string resourceName)
        {
            return getByteArrayResource(classType.Assembly, resourceName);
        }

        /// <summary>
        /// Uses the assembly name and the slash path unchanged, unlike the manifest name built by
        /// getStreamResource.
        /// </summary>
        public static Uri getResourceURI(string assemblyName, string resourceName)
        {
            //              "pack://application:,,,/WatchDog;component/Resources/info.ico"
            return new Uri("pack://application:,,,/" + assemblyName + ";component/" + resourceName, UriKind.RelativeOrAbsolute);
        }

        public static Uri getResourceURI(object asmObject, string resourceName)
        {
            return getResourceURI(asmObject.GetType().Assembly.GetName().Name, resourceName);
        }

        public static Uri getResourceURI(Type classType, string resourceName)
        {
            return getResourceURI(classType.Assembly.GetName().Name, resourceName);
        }

        /// <summary>
        /// The returned names are full manifest names that already include the assembly prefix.
        /// </summary>
        public static string[] getResourceList(Assembly assembly)
        {
            return assembly.GetManifestResourceNames();
        }
    }
}
