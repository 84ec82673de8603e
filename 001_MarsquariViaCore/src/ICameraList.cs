/*
 * Declares camera discovery: Get returns a read-only snapshot of the known cameras. The
 * observables signal a found-or-lost flag and a ready event.
 */
using System;
using System.Reactive;
using Mars.Common.Interfaces;
using System.Collections.ObjectModel;

namespace Mars.quariVia.Core
{
    public interface ICameraList
    {
        ReadOnlyCollection<ICameraInfo> Get();
        IObservable<bool> CameraFound { get; }
        IObservable<Unit> CameraReady { get; }
    }
}
