using System.Reactive.Concurrency;
using System.Windows.Forms;
using Autofac;
using ImageProcessorModule;
using Mars.quariVia.Core.CommandLine;
using Mars.quariVia.Core.Messaging;
using Mars.quariVia.Core.Protection;
using Mars.quariVia.Core.UI;
using Mars.quariVia.Core.UI.InfoBar;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// What every camera program has: its command line, the scheduler of the UI thread (made on the
    /// thread that first asks for it), the main window, the licence and the dialogs the core opens.
    /// </summary>
    public class CoreModule : Module
    {
        private readonly string[] args;

        public CoreModule( string[] args )
        {
            this.args = args;
        }

        protected override void Load( ContainerBuilder builder )
        {
            builder.RegisterInstance( new CommandLineService( args ) ).As<ICommandLineService>();
            builder.Register( c =>
            {
                var control = new Control();
                control.Handle.ToString();
                return new ControlScheduler( control );
            } ).As<IScheduler>().SingleInstance();
            builder.RegisterType<MainForm>().As<IMainForm>().As<IInfoBarControls>().AsSelf().SingleInstance();
            builder.RegisterType<CommonInfoUpdater>().AsSelf().SingleInstance();
            builder.RegisterType<CommandLineMessageHandler>().As<ICommandLineMessageHandler>().SingleInstance();
            builder.RegisterType<GuardantLicense>().As<IGuardantLicense>();
            builder.RegisterType<ImageProcessorForm>().AsSelf();
            builder.RegisterType<FatalErrorDialog>().AsSelf();
            builder.RegisterType<Bootstrapper>().AsSelf();
        }
    }
}
