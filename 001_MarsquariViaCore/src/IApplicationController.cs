/*
 * Declares the application modes and the controller contract between the user interface and the
 * camera. The controller connects a camera chosen from CameraList and captures into an
 * ICaptureDestination. It handles rotation, exposure and focus commands, and can pause and resume.
 * Its Rx streams report preview frames as Bitmap values, preview start, connection changes,
 * reconnect and capture requests, and each capture's CaptureResult. Subscribers react to these
 * streams instead of polling the state properties.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Drawing;
using Mars.Common.Interfaces;
using Mars.quariVia.Core.Processing;
using Mars.quariVia.Core.Properties;
using Mars.quariVia.Core.Overlay;
using Mars.quariVia.Core.UI;
using Mars.quariVia.Core.Services;

namespace Mars.quariVia.Core
{
    public enum ApplicationMode
    {
        Standalone,
        TWAIN,
        Terminating,
    }

    public interface IApplicationController
    {
        void ConnectCamera( ICameraInfo cameraInfo );
        ICameraList CameraList { get; set; }
        string CurrentCameraID { get; }
        bool IsCameraConnected { get; }
        Size PreviewFrameSize { get; }
        void ConfigureWorker();
        void EnableExposureControl( bool enable );
        void Stop();
        bool CaptureImage( ICaptureDestination destination );
        IObservable<Bitmap> NextPreviewFrame { get; }
        IObservable<Unit> PreviewStarted { get; }
        IObservable<CaptureResult> CaptureCompleted { get; }
        IObservable<bool> CameraConnected { get; }
        IObservable<Unit> ReconnectRequested { get; }
        IObservable<Unit> ImageCaptureRequested { get; }

        void SetDetectorOptions();
        void ApplyRotationSettings();
        void RotateLeft();
        void RotateRight();
        void RotationReset();
        void UpdateAeAf();
        void Pause();
        void Resume();
    }
}
