// Stand-in for Paint.NET's plug-in API (namespace PaintDotNet), written from what SpiralText calls.
// Paint.NET is the host program that loads the effect; it is not rebuilt here.
using System;
using System.Drawing;

namespace PaintDotNet {
  public interface IPluginSupportInfo {
    string Author { get; }
    string Copyright { get; }
    string DisplayName { get; }
    Version Version { get; }
    Uri WebsiteUri { get; }
  }

  // Names the class that tells a host who made the plug-in.
  [AttributeUsage(AttributeTargets.Class)]
  public class PluginSupportInfoAttribute : Attribute {
    public PluginSupportInfoAttribute(Type type) {
      Type = type;
    }

    public Type Type { get; }
    public string DisplayName { get; set; }
  }

  public struct Pair<T, U> {
    public Pair(T first, U second) {
      First = first;
      Second = second;
    }

    public T First { get; }
    public U Second { get; }
  }

  public static class Pair {
    public static Pair<T, U> Create<T, U>(T first, U second) {
      return new Pair<T, U>(first, second);
    }
  }

  public struct ColorBgra {
    public byte B, G, R, A;
  }

  // The pixels of a 32-bit System.Drawing bitmap: the indexer, the aliased bitmap and
  // RenderArgs.Graphics all read and write the same memory.
  public class Surface {
    private readonly Bitmap bitmap;

    public Surface(Bitmap bitmap) {
      this.bitmap = bitmap;
    }

    public Rectangle Bounds => new Rectangle(Point.Empty, bitmap.Size);

    public ColorBgra this[int x, int y] {
      get {
        Color c = bitmap.GetPixel(x, y);
        return new ColorBgra { B = c.B, G = c.G, R = c.R, A = c.A };
      }
      set {
        bitmap.SetPixel(x, y, Color.FromArgb(value.A, value.R, value.G, value.B));
      }
    }

    /// <summary>
    /// Returns the same Bitmap on every call in this stub; Paint.NET builds a new aliased bitmap
    /// each time.
    /// </summary>
    public Bitmap CreateAliasedBitmap() {
      return bitmap;
    }
  }

  public class RenderArgs : IDisposable {
    private Graphics graphics;

    public RenderArgs(Surface surface) {
      Surface = surface;
    }

    public Surface Surface { get; }
    public Graphics Graphics => graphics ??= Graphics.FromImage(Surface.CreateAliasedBitmap());

    // Releases the Graphics; the bitmap here is the surface's own storage, so it stays.
    public void Dispose() {
      graphics?.Dispose();
    }
  }

  public class ImageResource {
    public Image Image { get; private set; }

    public static ImageResource FromImage(Image image) {
      return new ImageResource { Image = image };
    }
  }
}
