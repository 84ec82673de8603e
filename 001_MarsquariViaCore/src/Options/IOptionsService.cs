/*
 * Declares the options dialog service, whose page set is shaped by adding pages and filtering them
 * with predicates before Show returns a bool.
 */
using System;
using Mars.Common.Options;

namespace Mars.quariVia.Core.Options
{
    public interface IOptionsService : IService
    {
        void IncludePage( IOptionPage page );
        void ExcludePages( Predicate<IOptionPage> predicate );
        void OnlyPages( Predicate<IOptionPage> predicate );
        bool Show();
    }
}
