/*
 * Registers the PS GUI's services in Autofac on top of those from the QuariviaModule base. The
 * camera list and the application controller are single shared instances. The worker and the
 * camera settings form get a new instance each time they are resolved.
 */
using System;
using System.Windows.Forms;
using Mars.quariVia.Core;
using Mars.quariVia.Ps;
using Mars.quariVia.Ps.Camera;
using Autofac;
using Mars.quariVia.Core.Processing;

namespace Gui.Ps
{
    /// <summary>
    /// 全モジュールの登録を行うモジュール
    /// </summary>
    public class PsGuiModule : QuariviaModule
    {
        public PsGuiModule(ApplicationInformation applicationInformation) : base(applicationInformation)
        {

        }

        protected override void Load(ContainerBuilder builder)
        {
            // The base registrations come first; a later registration for the same service would
            // take precedence in Autofac.
            base.Load(builder);

            builder.RegisterType<CameraList>().As<ICameraList>().SingleInstance();
            // Registering the controller both as itself and as its interface gives the same single
            // object either way. Its properties are autowired after construction.
            builder.RegisterType<ApplicationController>()
                                                .As<IApplicationController>()
                                                .AsSelf()
                                                .SingleInstance()
                                                .PropertiesAutowired(PropertyWiringOptions.None);
            builder.RegisterType<Worker<Mars.quariVia.Ps.Camera.CameraInfo, ImageInfo>>().AsSelf();

            // バージョンによって型を切り替える
            builder.RegisterType(GetCameraSettingsFormType()).As<ICameraSettingsForm>();

            builder.RegisterType<FatalErrorDialog>().AsSelf();
        }

        static Type GetCameraSettingsFormType()
        {
            // This currently always returns CameraSettingsForm.
            return typeof(CameraSettingsForm);
        }
    }
}
