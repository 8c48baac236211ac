using System.Drawing;

namespace Cardio2DPlus.Properties
{
    /// <summary>
    /// The program's images. The art is missing, so each one is a blank placeholder of its size,
    /// filled white so that the buttons that show it can be seen.
    /// </summary>
    internal static class Resources
    {
        internal static Image ToolbarPlay { get { return Blank(16); } }

        internal static Image ToolbarStop { get { return Blank(16); } }

        internal static Image ToolbarMoveBackward { get { return Blank(16); } }

        internal static Image ToolbarMoveForward { get { return Blank(16); } }

        internal static Icon Cardio2DPlus { get { return Icon.FromHandle(Blank(32).GetHicon()); } }

        private static Bitmap Blank(int size)
        {
            Bitmap bitmap = new Bitmap(size, size);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
            }
            return bitmap;
        }
    }
}
