using System;
using System.Windows.Forms;

namespace Mars.Common.Core.Classes
{
    public static class UnmanagedUtilities
    {
        /// <summary>Brings the window with this handle to the front and activates it.</summary>
        public static void BringAppToFront( IntPtr handle )
        {
            Form form = Control.FromHandle( handle ) as Form;
            if ( form == null ) { return; }
            if ( form.WindowState == FormWindowState.Minimized ) { form.WindowState = FormWindowState.Normal; }
            form.TopMost = true;
            form.TopMost = false;
            form.Activate();
        }
    }
}
