/*
 * Handle hooks both the Windows Forms thread event and the app domain event, so it is called once,
 * before the first form is created.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Mars.Common.Logging;

namespace Mars.Common.Handlers
{
    /// <summary>Sends every error that nothing caught, on any thread, to one handler after logging it.</summary>
    public static class UnhandledErrors
    {
        public static void Handle( Action<Exception> handler )
        {
            // CatchException makes UI-thread errors raise ThreadException instead of ending the
            // program; setting it after a window exists throws.
            Application.SetUnhandledExceptionMode( UnhandledExceptionMode.CatchException );
            Application.ThreadException += ( s, e ) => Report( handler, e.Exception );
            // ExceptionObject need not be an Exception, and in that case the handler receives
            // null.
            AppDomain.CurrentDomain.UnhandledException += ( s, e ) => Report( handler, e.ExceptionObject as Exception );
        }

        private static void Report( Action<Exception> handler, Exception error )
        {
            Log.Error( "Unhandled: " + error );
            handler( error );
        }
    }
}
