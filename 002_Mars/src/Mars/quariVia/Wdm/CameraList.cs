/*
 * Lists the DirectShow video input devices and polls for new ones. The constructor records the
 * monikers present at start. Every two seconds NewCameras lists the devices again, returns those
 * whose moniker was not yet known and replaces the known set. CameraFound and CameraReady both
 * fire from that one shared poll, but only when at least one device was added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using AForge.Video.DirectShow;
using Mars.Common.Cameras;
using Mars.Common.Interfaces;
using Mars.quariVia.Core;

namespace Mars.quariVia.Wdm
{
    /// <summary>The video input devices; a device plugged in later is announced as found and ready.</summary>
    public class CameraList : ICameraList
    {
        /// <summary>
        /// The set is replaced whole on each poll, so a device that is unplugged for one poll and
        /// then plugged back in counts as new.
        /// </summary>
        private HashSet<string> known;

        public CameraList()
        {
            known = new HashSet<string>( Get().Select( c => c.InternalName ) );
            // Publish().RefCount() shares one timer between the two streams, so each poll runs
            // NewCameras once and both streams see its result. Polling runs only while something
            // is subscribed.
            IObservable<ICameraInfo[]> arrivals = Observable.Interval( TimeSpan.FromSeconds( 2 ) ).Select( _ => NewCameras() ).Where( c => c.Length > 0 ).Publish().RefCount();
            CameraFound = arrivals.Select( _ => true );
            CameraReady = arrivals.Select( _ => Unit.Default );
        }

        public IObservable<bool> CameraFound { get; }
        public IObservable<Unit> CameraReady { get; }

        public ReadOnlyCollection<ICameraInfo> Get()
        {
            return new FilterInfoCollection( FilterCategory.VideoInputDevice ).Select( f => (ICameraInfo)new CameraInfo( f.MonikerString, f.Name ) ).ToList().AsReadOnly();
        }

        private ICameraInfo[] NewCameras()
        {
            ReadOnlyCollection<ICameraInfo> cameras = Get();
            ICameraInfo[] added = cameras.Where( c => !known.Contains( c.InternalName ) ).ToArray();
            known = new HashSet<string>( cameras.Select( c => c.InternalName ) );
            return added;
        }
    }
}
