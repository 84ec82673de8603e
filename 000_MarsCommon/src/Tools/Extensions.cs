using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows.Forms;

namespace Mars.Common.Tools
{
    public static class Extensions
    {
        public static void ForEach<T>( this IEnumerable<T> items, Action<T> action )
        {
            foreach ( T item in items ) { action( item ); }
        }

        /// <summary>
        /// Binds a control's property to a source's property, one way: the control follows the
        /// source, e.g. button.AddBinding(c => c.Visible, Settings.Default, s => s.ShowButton).
        /// </summary>
        public static void AddBinding<TControl, TSource, TValue>( this TControl control, Expression<Func<TControl, TValue>> controlProperty,
            TSource source, Expression<Func<TSource, TValue>> sourceProperty ) where TControl : Control
        {
            string name = Name( sourceProperty );
            Binding binding = control.DataBindings.Add( Name( controlProperty ), source, name, false, DataSourceUpdateMode.Never );
            // Mono's bindings do not follow INotifyPropertyChanged, so the change is read here.
            var notifying = source as System.ComponentModel.INotifyPropertyChanged;
            if ( notifying != null ) { notifying.PropertyChanged += ( s, e ) => { if ( e.PropertyName == name ) { binding.ReadValue(); } }; }
        }

        private static string Name( LambdaExpression property )
        {
            return ( (MemberExpression)property.Body ).Member.Name;
        }
    }
}
