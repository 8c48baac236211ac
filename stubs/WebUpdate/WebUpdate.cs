// Stand-in for the maker's update service (Help > Check for Updates), which can't be had here.
// It checks nothing: it shows the running version and says that no update server is reachable.
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Branelor.WebUpdate
{
    public class WebUpdate
    {
        private readonly WebUpdateSettings settings;
        private readonly string currentVersion;

        public event EventHandler<Dialog.FileDownloadFinishedEventArgs> EvtDownloadFinished;

        public WebUpdate(WebUpdateSettings settings, string currentVersion, bool showDialog)
        {
            this.settings = settings;
            this.currentVersion = currentVersion;
        }

        /// <summary>Shows the running version; no update server is reachable, so nothing is downloaded.</summary>
        public Task ShowDialogAndCheck(IWin32Window owner)
        {
            MessageBox.Show(owner, settings.Software + " " + currentVersion + "\r\n\r\nNo update server is reachable.", "Check for Updates");
            return Task.FromResult(0);
        }
    }
}
