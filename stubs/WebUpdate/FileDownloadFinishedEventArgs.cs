// Stand-in for the maker's update service (Help > Check for Updates), which can't be had here.
using System;

namespace Branelor.WebUpdate.Dialog
{
    public class FileDownloadFinishedEventArgs : EventArgs
    {
    }
}
