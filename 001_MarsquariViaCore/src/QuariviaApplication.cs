/*
 * Serves as the base of each camera program, supplying through overridable methods what the
 * program adds: its module, licence code, icon and the modules' settings. BuildContainer registers
 * the core module first and the program's module after it, and Run resolves the given bootstrapper
 * from that container and disposes the container when Run returns.
 */
using System.Drawing;
using Autofac;
using ImageProcessorModule;
using Mars.Common;
using Mars.Common.Profiles;
using Mars.quariVia.Voice;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// A camera program: builds the container from the core and the program's module and runs the
    /// bootstrapper. The program names its module, licence code, icon and module settings.
    /// </summary>
    public abstract class QuariviaApplication<TCameraList, TController>
        where TCameraList : ICameraList where TController : IApplicationController
    {
        private readonly DeviceType deviceType;

        protected QuariviaApplication( DeviceType deviceType )
        {
            this.deviceType = deviceType;
        }

        protected virtual QuariviaModule<TCameraList, TController> CreateAppModule()
        {
            return new QuariviaModule<TCameraList, TController>( GetAppInfo() );
        }

        /// <summary>
        /// Programs that do not override this report 0xff as their code.
        /// </summary>
        protected virtual byte GetAppCode() => 0xff;

        /// <summary>
        /// Null means no icon is registered in the container.
        /// </summary>
        protected virtual Icon GetAppIcon() => null;

        protected virtual ModuleAppSettings[] GetModulesSettings()
        {
            // These are the modules whose settings the profiles service saves and restores, in
            // this order.
            return new ModuleAppSettings[] { new CoreModuleAppSettings(), new IMPModuleAppSettings(), new CommonModuleAppSettings(), new VoiceModuleAppSettings() };
        }

        protected ApplicationInformation GetAppInfo()
        {
            // A Pc device gives ProductType.Ps; any other device type gives Wdm.
            return new ApplicationInformation( deviceType, deviceType == DeviceType.Pc ? ProductType.Ps : ProductType.Wdm, GetAppCode(), GetModulesSettings() );
        }

        public IContainer BuildContainer( string[] args )
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule( new CoreModule( args ) );
            // Registered after the core module, so the program's registrations win where both
            // register the same service.
            builder.RegisterModule( CreateAppModule() );
            Icon icon = GetAppIcon();
            if ( icon != null ) { builder.RegisterInstance( icon ); }
            return builder.Build();
        }

        public void Run<TBootstrapper>( string[] args ) where TBootstrapper : Bootstrapper
        {
            using ( IContainer container = BuildContainer( args ) )
            {
                // Run blocks; once it returns, disposing the container also disposes the instances
                // it created.
                container.Resolve<TBootstrapper>().Run();
            }
        }
    }
}
