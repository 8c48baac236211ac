using System.Drawing;

namespace Cardio2DPlus.Properties
{
    /// <summary>
    /// The program's images. The art is missing, so each one is a blank placeholder of its size.
    /// </summary>
    internal static class Resources
    {
        internal static Image ToolbarPlay { get { return new Bitmap(16, 16); } }

        internal static Image ToolbarStop { get { return new Bitmap(16, 16); } }

        internal static Image ToolbarMoveBackward { get { return new Bitmap(16, 16); } }

        internal static Image ToolbarMoveForward { get { return new Bitmap(16, 16); } }

        internal static Icon Cardio2DPlus { get { return Icon.FromHandle(new Bitmap(32, 32).GetHicon()); } }
    }
}
