/*
 * Lets a view model receive the browser service once its browser control exists, and declares an
 * event for announcing that.
 */
using System;

namespace Brimerel.Agent.Shell.Services.BrowserSupport
{
    public interface ISupportBrowserService
    {
        event EventHandler<EventArgs> BrowserServiceSet;

        void SetBrowserService(IBrowserService browserService);
    }
}
