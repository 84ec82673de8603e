/*
 * Turns program arguments into CommandLineParameters and back, so that a second start can hand its
 * options to the running one. CommandLineService keeps both the joined raw text and the parsed
 * form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Mars.quariVia.Core.CommandLine
{
    /// <summary>
    /// What a command line asks for: /twain (a TWAIN session), /capture, /window:normal or
    /// /window:compact, /shutdown. Options are case-insensitive and may start with / or -.
    /// </summary>
    [Serializable]
    public class CommandLineParameters
    {
        public bool Twain { get; set; }
        public bool Capture { get; set; }
        public bool Shutdown { get; set; }
        public WindowMode WindowMode { get; set; }

        public static CommandLineParameters Parse( IEnumerable<string> args )
        {
            var parameters = new CommandLineParameters();
            // Each argument is trimmed and stripped of every leading slash and dash, then
            // lowercased, so "--Window:Compact" becomes "window:compact". Unknown arguments are
            // ignored, and if window options repeat, the last one wins.
            foreach ( string arg in args.Select( a => a.Trim().TrimStart( '/', '-' ).ToLowerInvariant() ) )
            {
                if ( arg == "twain" ) { parameters.Twain = true; }
                else if ( arg == "capture" ) { parameters.Capture = true; }
                else if ( arg == "shutdown" ) { parameters.Shutdown = true; }
                else if ( arg == "window:normal" ) { parameters.WindowMode = WindowMode.Normal; }
                else if ( arg == "window:compact" ) { parameters.WindowMode = WindowMode.Compact; }
            }
            return parameters;
        }

        public string[] ToArgs()
        {
            var args = new List<string>();
            if ( Twain ) { args.Add( "/twain" ); }
            if ( Capture ) { args.Add( "/capture" ); }
            if ( Shutdown ) { args.Add( "/shutdown" ); }
            // WindowMode.Default is left out. For any other mode the enum name is written in
            // lowercase: Compact gives "/window:compact", which Parse reads back.
            if ( WindowMode != WindowMode.Default ) { args.Add( "/window:" + WindowMode.ToString().ToLowerInvariant() ); }
            return args.ToArray();
        }
    }

    /// <summary>A command line that another start of the program handed to the running one.</summary>
    public class CommandLineMessage
    {
        public CommandLineMessage( CommandLineParameters parameters )
        {
            Parameters = parameters;
        }

        public CommandLineParameters Parameters { get; }
    }

    public class CommandLineService : ICommandLineService
    {
        public CommandLineService( string[] args )
        {
            // The raw text holds the arguments as given, separated by single spaces.
            CommandLine = string.Join( " ", args );
            Parameters = CommandLineParameters.Parse( args );
        }

        public CommandLineParameters Parameters { get; }
        public string CommandLine { get; }
    }
}
