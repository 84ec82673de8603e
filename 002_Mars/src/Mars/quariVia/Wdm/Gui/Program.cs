/*
 * Entry point that runs the application on an STA thread, as Windows Forms requires, with the
 * Bootstrapper type and command-line arguments.
 */
using Mars.Common;
using Mars.Common.Handlers;
using Mars.Common.Logging;
using Mars.quariVia.Core;
using Mars.quariVia.Wdm.Gui.Properties;
using System;

namespace Mars.quariVia.Wdm.Gui
{
    public class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            new Application().Run<Bootstrapper>(args);
        }
    }
}
