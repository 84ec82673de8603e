/*
 * Implements ICameraSettingsUI with no behaviour. Every method is empty and nothing pushes to the
 * private FormVisible subject, so subscribers get no notifications from this class.
 */
using Mars.quariVia.Core.Services;
using System;
using System.Reactive.Subjects;

namespace Mars.quariVia.Wdm.Gui
{
    internal class CameraSettingsUI : ICameraSettingsUI
    {
        public IObservable<bool> FormVisible => formVisible;
        private readonly Subject<bool> formVisible = new Subject<bool>();

        public void Show()
        {
        }

        public void Close()
        {
        }

        public void SetLocked(bool locked)
        {
        }

        public void SetVisible(bool visible)
        {
        }
    }
}
