/*
 * Builds an AVI file by hand. Start writes the RIFF headers with zero placeholders for the sizes
 * and frame counts and records where those placeholders are. AddMap appends each composed frame as
 * a chunk inside the movi list and notes its offset and length. Stop writes the idx1 index from
 * those notes and patches the placeholders. Every member that touches the writer, the index or the
 * legend takes the sync lock, so frames, legends and Stop may arrive from different threads.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Branelor.CardioFileIO.Movie
{
  /// <summary>
  /// Writes the maps it is handed as the frames of an AVI file: uncompressed 24-bit frames, or
  /// MJPEG when the settings' compression is on. With a legend the latest legend stands right of
  /// each map.
  /// </summary>
  public class MovieRecorder
  {
    public enum enTask
    {
      Record,
    }

    public enum enTaskState
    {
      Running,
      Finished,
    }

    public class StateEventArgs : EventArgs
    {
      public StateEventArgs(enTask task, enTaskState taskState)
      {
        Task = task;
        TaskState = taskState;
      }
      public enTask Task { get; }
      public enTaskState TaskState { get; }
    }

    public event EventHandler<StateEventArgs> EvtState;

    private readonly PropertyMovie settings;
    private readonly object sync = new object();
    private BinaryWriter writer;
    /// <summary>
    /// Offset of each frame chunk from the movi fourcc and its unpadded data length, in write
    /// order; Stop turns each pair into an idx1 entry.
    /// </summary>
    private readonly List<KeyValuePair<long, int>> index = new List<KeyValuePair<long, int>>();
    /// <summary>
    /// File positions of the movi fourcc, the avih total-frame field and the strh length field,
    /// kept so Stop can patch them.
    /// </summary>
    private long moviStart, framesAt, lengthAt;
    private int width, height, legendWidth;
    private bool mjpeg;
    private Bitmap legend;

    public MovieRecorder(PropertyMovie settings)
    {
      this.settings = settings;
    }

    public bool IsRecording
    {
      get
      {
        lock (sync) {
          return writer != null;
        }
      }
    }

    /// <summary>
    /// Opens the AVI file for frames of width x height pixels; with legend each frame gets a
    /// height/4 wide strip at its right for the latest legend.
    /// </summary>
    public void Start(string fileName, int width, int height, bool legend)
    {
      // Stopping first finishes any file still open, indexing and patching it before these fields
      // are overwritten.
      Stop();
      lock (sync) {
        this.width = width;
        this.height = height;
        // Example: height 400 gives a 100 pixel strip, so each frame is width+100 pixels wide.
        legendWidth = legend ? height / 4 : 0;
        mjpeg = settings.Compression == IxvoVex.enMovieCompression.On;
        writer = new BinaryWriter(File.Create(fileName));
        index.Clear();
        // A FrameRate of zero or below becomes 1, so 1000000/rate in the header cannot divide by
        // zero.
        WriteHeader(Math.Max(1, settings.FrameRate));
      }
      EvtState?.Invoke(this, new StateEventArgs(enTask.Record, enTaskState.Running));
    }

    /// <summary>Closes the file; does nothing when not recording.</summary>
    public void Stop()
    {
      lock (sync) {
        if (writer == null) {
          return;
        }
        // The movi list ends where the index begins, so its end must be taken before idx1 is
        // written.
        long moviEnd = writer.BaseStream.Position;
        Fourcc("idx1");
        // Each entry is 16 bytes: fourcc, flags, offset and size.
        writer.Write(index.Count * 16);
        foreach (KeyValuePair<long, int> entry in index) {
          Fourcc(mjpeg ? "00dc" : "00db");
          writer.Write(0x10); // key frame
          writer.Write((int)entry.Key);
          writer.Write(entry.Value);
        }
        // The RIFF size counts everything after its own size field, hence the file length minus 8
        // for "RIFF" and the size itself.
        Patch(4, writer.BaseStream.Length - 8);
        // The movi list size sits just before the movi fourcc and covers that fourcc plus all
        // frame chunks.
        Patch(moviStart - 4, moviEnd - moviStart);
        Patch(framesAt, index.Count);
        Patch(lengthAt, index.Count);
        writer.Close();
        writer = null;
      }
      EvtState?.Invoke(this, new StateEventArgs(enTask.Record, enTaskState.Finished));
    }

    /// <summary>Appends one frame and disposes the map.</summary>
    public void AddMap(Bitmap frame)
    {
      lock (sync) {
        if (writer != null) {
          using (Bitmap bmp = new Bitmap(width + legendWidth, height, PixelFormat.Format24bppRgb))
          using (Graphics g = Graphics.FromImage(bmp)) {
            g.Clear(Color.White);
            g.DrawImage(frame, 0, 0, width, height);
            if (legendWidth > 0 && legend != null) {
              g.DrawImage(legend, width, 0, legendWidth, height);
            }
            byte[] data = mjpeg ? Jpeg(bmp) : Dib(bmp);
            // The offset is taken before the chunk header is written, so it points at the chunk's
            // fourcc, relative to the movi fourcc.
            index.Add(new KeyValuePair<long, int>(writer.BaseStream.Position - moviStart, data.Length));
            Fourcc(mjpeg ? "00dc" : "00db");
            writer.Write(data.Length);
            writer.Write(data);
            // RIFF chunks start on even offsets; the pad byte is counted neither in the chunk size
            // nor in the index length.
            if (data.Length % 2 == 1) {
              writer.Write((byte)0);
            }
          }
        }
      }
      // Disposed even when not recording, so the caller gives up the bitmap in every case.
      frame.Dispose();
    }

    /// <summary>Keeps a copy of the legend for the following frames.</summary>
    public void AddLegend(Bitmap legend)
    {
      // Copied before taking the lock so the caller may dispose its own legend; the copy is drawn
      // into each later frame until it is replaced.
      Bitmap copy = new Bitmap(legend);
      lock (sync) {
        this.legend = copy;
      }
    }

    private void WriteHeader(int rate)
    {
      int w = width + legendWidth;
      int frameSize = Stride(w) * height;
      Fourcc("RIFF");
      writer.Write(0);
      Fourcc("AVI ");
      Fourcc("LIST");
      // 192 = "hdrl" (4) + avih chunk (8+56) + strl list (8+116).
      writer.Write(192);
      Fourcc("hdrl");
      Fourcc("avih");
      writer.Write(56);
      // Microseconds per frame: a rate of 10 gives 100000.
      writer.Write(1000000 / rate);
      writer.Write(frameSize * rate);
      writer.Write(0);
      writer.Write(0x10); // has index
      framesAt = writer.BaseStream.Position;
      writer.Write(0);
      writer.Write(0);
      writer.Write(1); // streams
      writer.Write(frameSize);
      writer.Write(w);
      writer.Write(height);
      writer.Write(new byte[16]);
      Fourcc("LIST");
      // 116 = "strl" (4) + strh chunk (8+56) + strf chunk (8+40).
      writer.Write(116);
      Fourcc("strl");
      Fourcc("strh");
      writer.Write(56);
      Fourcc("vids");
      Fourcc(mjpeg ? "MJPG" : "DIB ");
      writer.Write(0L); // flags, priority, language
      writer.Write(0);
      writer.Write(1); // scale
      writer.Write(rate);
      writer.Write(0);
      lengthAt = writer.BaseStream.Position;
      writer.Write(0);
      writer.Write(frameSize);
      writer.Write(-1); // quality
      writer.Write(0);
      writer.Write(0); // frame left, top
      writer.Write((short)w);
      writer.Write((short)height);
      Fourcc("strf");
      writer.Write(40);
      writer.Write(40);
      writer.Write(w);
      writer.Write(height);
      writer.Write((short)1);
      writer.Write((short)24);
      if (mjpeg) {
        Fourcc("MJPG");
      }
      else {
        writer.Write(0);
      }
      writer.Write(frameSize);
      writer.Write(new byte[16]);
      Fourcc("LIST");
      // Placeholder for the movi list size, patched by Stop.
      writer.Write(0);
      moviStart = writer.BaseStream.Position;
      Fourcc("movi");
    }

    private void Fourcc(string code)
    {
      writer.Write(Encoding.ASCII.GetBytes(code));
    }

    private void Patch(long position, long value)
    {
      long end = writer.BaseStream.Position;
      writer.BaseStream.Position = position;
      writer.Write((int)value);
      // Returns to the old position so later writes keep appending.
      writer.BaseStream.Position = end;
    }

    private static int Stride(int w)
    {
      // Rows are padded to a multiple of 4 bytes: width 101 gives 303 bytes, rounded up to 304.
      return (w * 3 + 3) & ~3;
    }

    /// <summary>The bitmap as bottom-up BGR rows.</summary>
    private static byte[] Dib(Bitmap bmp)
    {
      int stride = Stride(bmp.Width);
      byte[] data = new byte[stride * bmp.Height];
      BitmapData bits = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
      for (int y = 0; y < bmp.Height; y++) {
        // DIB frames are stored bottom-up, so output row y takes bitmap row Height-1-y.
        Marshal.Copy(bits.Scan0 + (bmp.Height - 1 - y) * bits.Stride, data, y * stride, Math.Min(stride, Math.Abs(bits.Stride)));
      }
      bmp.UnlockBits(bits);
      return data;
    }

    private static byte[] Jpeg(Bitmap bmp)
    {
      using (MemoryStream ms = new MemoryStream()) {
        bmp.Save(ms, ImageFormat.Jpeg);
        return ms.ToArray();
      }
    }
  }
}
