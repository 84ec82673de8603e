/*
 * Forwards status text to the main form on the UI scheduler. The form and the scheduler are
 * resolved lazily, on the first Update.
 */
using System;
using System.Reactive.Concurrency;
using Mars.quariVia.Core.UI;

namespace Mars.quariVia.Core.Services
{
    class StatusService : IStatusService
    {
        private readonly Lazy<IMainForm> mainForm;
        private readonly Lazy<IScheduler> uiScheduler;
        public StatusService( Lazy<IMainForm> mainForm, Lazy<IScheduler> uiScheduler )
        {
            this.mainForm = mainForm;
            this.uiScheduler = uiScheduler;
        }

        public void Update( string status )
        {
            // Schedule queues the call and returns at once, so Update never waits for the form.
            uiScheduler.Value.Schedule( () => mainForm.Value.UpdateStatus( status ) );
        }
    }
}
