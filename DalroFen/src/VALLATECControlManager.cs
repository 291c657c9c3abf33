/*
 * Loads embedded assemblies on demand and a locale-specific XAML string dictionary, and holds
 * global static settings for the controls. init hooks the app domain's assembly resolution so that
 * a missing assembly is read from this assembly's manifest resources, then points RESOURCES at the
 * language file. getText reads from RESOURCES, so init must run first; before that RESOURCES is
 * null and the lookup throws.
 */
using System;
using System.IO;

namespace DalroFen
{
    public class VALLATECControlManager
    {
        public static System.Windows.ResourceDictionary RESOURCES;

        public static void init(String locale)
        {
            // Each call to init adds another handler; returning null lets the runtime's resolution
            // fail as it would without this handler.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                System.Reflection.Assembly resource_asm = null;
                String resourceName = new System.Reflection.AssemblyName(args.Name).Name + ".dll";
                var resourceNames = typeof(VALLATECControlManager).Assembly.GetManifestResourceNames();
                String res = Array.Find(resourceNames, element => element.EndsWith(resourceName));
                if(res != null)
                {
                    using (Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(res))
                    {
                        Byte[] assemblyData = new Byte[stream.Length];
                        stream.Read(assemblyData, 0, assemblyData.Length);
                        resource_asm = System.Reflection.Assembly.Load(assemblyData);
                    }
                }
                return resource_asm;
            };
            RESOURCES = new System.Windows.ResourceDictionary();
            // The locale is lowercased, so "EN" and "en" both load dalrofen_en.xaml.
            RESOURCES.Source = util.UITool.getResourceURI("res\\lang\\dalrofen_"+locale.ToLower()+".xaml");
        }

        public static String getText(String resourceid)
        {
            // A missing key or a null value yields an empty string.
            return RESOURCES[resourceid]?.ToString()??"";
        }

        


        public static AutoUpdate DATACOMPONENT_AUTOUPDATE { set; get; } = AutoUpdate.DISABLED;//管理所有数据组件是否自动更新缓存

        public static double SCALE { set; get; } = 1.0;

        

        public static DialogTheme DialogTheme
        {
            set;get;
        } = new DialogTheme();

    }

    public class DialogTheme
    {
        public System.Windows.Media.Brush TitleColor { set; get; }

        public void applyTitle(System.Windows.Controls.Label header)
        {
            // A null TitleColor leaves the header's existing background unchanged.
            if(TitleColor != null)
            {
                header.Background = TitleColor;
            }
        }


    }
}
