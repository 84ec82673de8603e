/*
 * Abstracts the main window as an interface so presenters and services work with it without
 * depending on a concrete Form. Most members mirror standard Form properties, events and show,
 * hide and close methods. The rest expose the menu, tray icon, tray menu and panels, plus status,
 * compact mode, wait cursor and lock methods. StatusService reaches UpdateStatus only through the
 * UI scheduler, because WinForms controls should be used from the thread that created them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mars.quariVia.Core.Overlay;

namespace Mars.quariVia.Core.UI
{
    public interface IMainForm
    {
        bool Visible { get; }
        IntPtr Handle { get; }
        Icon Icon { get; set; }
        string Text { get; set; }
        FormWindowState WindowState { get; set; }
        Point Location { get; set; }
        Size Size { get; set; }
        Size MinimumSize { get; set; }
        Control ActiveControl { get; set; }

        bool UseWaitCursor { get; set; }

        event EventHandler Load;
        event EventHandler Shown;
        event FormClosingEventHandler FormClosing;
        event FormClosedEventHandler FormClosed; 

        event EventHandler VisibleChanged;
        event EventHandler SizeChanged;
        event EventHandler ResizeBegin;
        event EventHandler Resize;
        event EventHandler ResizeEnd;

        void Show();
        void Hide();
        void Close();

        MenuStrip MainMenu { get; }
        NotifyIcon TrayIcon { get; }
        ContextMenuStrip TrayMenu { get; }
        Panel MainPanel { get; }
        Panel RightPanel { get; }

        void UpdateStatus( string status );
        void SetCompactMode( bool compactModeOn );
        void ResetWaitCursor();
        void SetLocked( bool locked );
    }
}
