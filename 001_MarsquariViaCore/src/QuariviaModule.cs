using System;
using System.Linq;
using System.Reflection;
using Autofac;
using Mars.quariVia.Core.Processing;

namespace Mars.quariVia.Core
{
    /// <summary>
    /// Registers the program's information and every IService class of the core's assembly and
    /// then of the module's own (so a module's class replaces the core's for the same interface),
    /// as its interfaces: one instance for the program where its ServiceMeta says Shared, also as
    /// itself where it says RegisterSelf.
    /// </summary>
    public class QuariviaModule : Autofac.Module
    {
        private readonly ApplicationInformation appInfo;

        public QuariviaModule( ApplicationInformation appInfo )
        {
            this.appInfo = appInfo;
        }

        protected override void Load( ContainerBuilder builder )
        {
            builder.RegisterInstance( appInfo );
            builder.RegisterGeneric( typeof( Worker<,> ) ).AsSelf();
            foreach ( Assembly assembly in new[] { typeof( QuariviaModule ).Assembly, GetType().Assembly }.Distinct() )
            {
                foreach ( Type type in assembly.GetTypes().Where( t => t.IsClass && !t.IsAbstract && !t.IsGenericTypeDefinition && typeof( IService ).IsAssignableFrom( t ) ) )
                {
                    ServiceMetaAttribute[] metas = new[] { type }.Concat( type.GetInterfaces() )
                        .SelectMany( t => t.GetCustomAttributes( typeof( ServiceMetaAttribute ), true ).Cast<ServiceMetaAttribute>() ).ToArray();
                    var registration = builder.RegisterType( type ).AsImplementedInterfaces().PropertiesAutowired();
                    if ( metas.Any( m => m.RegisterSelf ) ) { registration.AsSelf(); }
                    if ( metas.Any( m => m.Shared ) ) { registration.SingleInstance(); }
                }
            }
        }
    }

    /// <summary>A module whose program has its own camera list and application controller.</summary>
    public class QuariviaModule<TCameraList, TController> : QuariviaModule
        where TCameraList : ICameraList where TController : IApplicationController
    {
        public QuariviaModule( ApplicationInformation appInfo ) : base( appInfo ) { }

        protected override void Load( ContainerBuilder builder )
        {
            base.Load( builder );
            builder.RegisterType<TCameraList>().As<ICameraList>().SingleInstance();
            builder.RegisterType<TController>().As<IApplicationController>().AsSelf().SingleInstance().PropertiesAutowired();
        }
    }
}
