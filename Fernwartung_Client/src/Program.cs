using Fernwartung_Client.gui;
using Fernwartung_Client.util;
using DalroFen.util;
using STHLogging;
using STHLogging.implementation;
using DalbeMex.application;
using DalbeMex.settings;
using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace Fernwartung_Client
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            AssemblyResolver.init();

            bool createdNew = false;
            Mutex mutex = new Mutex(true, "STH_Fernwartung_Client", out createdNew);
            if (createdNew == false)
            {
                mutex.Close();
                return;
            }

            ProgramStartup startup = new ProgramStartup();
            startup.run();

            mutex.Close();
        }
    }

    public class ProgramStartup
    {
        private readonly MainWindow mainWindow;

        public ProgramStartup()
        {
            AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionEvent;

            RegistryStore.RegistryPath = "Software\\CysaLor\\" + ApplicationInfo.ApplicationName;
            RegistryStore.storeApplicationPath();

            if (RegistryStore.get("WriteLog", false))
            {
                FileLogger logger = new FileLogger(Path.Combine(ApplicationInfo.ExeDirectory, ApplicationInfo.ApplicationName + ".log.txt"));
                logger.LogLevel = Log.LOGLEVEL.DEBUG;
                Log.LoggerList.Add(logger);
            }

            this.mainWindow = new MainWindow();
        }

        public void run()
        {
            ClientRunningCheck.start();

            while (!this.mainWindow.ExitProgram)
            {
                UITool.doEvents();
                Thread.Sleep(10);
            }

            this.mainWindow.dispose();
        }

        private static void UnhandledExceptionEvent(object sender, UnhandledExceptionEventArgs args)
        {
            Exception ex = (Exception)args.ExceptionObject;
            Log.logFatal(string.Format("Unhandled exception occured {0}", ex));
            MessageBox.Show("An unknown error occured: " + ex.ToString(), "Fernwartung");
            Environment.Exit(-1);
        }
    }
}
