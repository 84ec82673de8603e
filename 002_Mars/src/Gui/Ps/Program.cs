/*
 * The program entry point. It builds an Autofac container from the core module and the PS GUI
 * module, then hands control to the resolved Bootstrapper. The application information given to
 * the GUI module fixes the device type, the product type, the app code and the settings objects of
 * five modules.
 */
using System;
using System.Windows.Forms;
using Autofac;
using ImageProcessorModule;
using Mars.Common;
using Mars.quariVia.Core;
using Mars.quariVia.Core.Processing;
using Mars.Common.Profiles;
using Mars.quariVia.Ps;
using Mars.quariVia.Ps.Camera;
using Mars.quariVia.Core.Profiles;
using Mars.quariVia.Voice;

namespace Gui.Ps
{
    static class Program
    {
        /// <summary>
        /// WinForms needs the main thread to be a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            var builder = new ContainerBuilder();
            // The command-line arguments reach the application only through CoreModule.
            builder.RegisterModule(new CoreModule(args));
            builder.RegisterModule(new PsGuiModule(GetAppInfo()));

            var container = builder.Build();

            // Run is called on the resolved Bootstrapper; what startup does after that is handled
            // there.
            container.Resolve<Bootstrapper>().Run();
        }


        /// <summary>
        /// アプリケーションの情報を取得
        /// </summary>
        static ApplicationInformation GetAppInfo()
        {
            // The order of the module settings array is passed through unchanged to
            // ApplicationInformation.
            return new ApplicationInformation(DeviceType.Pc
                                            , GetProductType()
                                            , GetAppCode()
                                            , new ModuleAppSettings[]
                                                  {
                                                      new CoreModuleAppSettings()
                                                    , new PSModuleAppSettings()
                                                    , new IMPModuleAppSettings()
                                                    , new CommonModuleAppSettings()
                                                    , new VoiceModuleAppSettings()
                                                  }
                                                  );
        }

        static ProductType GetProductType()
        {
            return ProductType.Ps;
        }

        static byte GetAppCode()
        {
            return 0xff;
        }
    }
}
