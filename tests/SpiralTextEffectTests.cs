/*
 * Drives SpiralTextEffectPlugin as a host does and checks its support info, name, menu and icon,
 * the default of each of its fifteen properties, its dialog labels and underlay, its help text and
 * its rendering. Source builds a 160×160 gradient, Effect gives it that source and a red primary
 * colour, Render sets four properties and renders one rectangle into a transparent surface, and
 * Inked lists the pixels that came out exactly red. Each test makes its own surfaces and effect,
 * so no test depends on another.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using SpiralTextEffect;
using Xunit;

namespace SpiralTextEffect.Tests {
  // Each test drives the effect as a host does, through the public calls of stubs/PaintDotNet.
  public class SpiralTextEffectTests {
    /// <summary>
    /// Exactly opaque red: Inked compares all four bytes, so blended edge pixels of the text are
    /// not counted.
    /// </summary>
    private static readonly ColorBgra Red = new ColorBgra { R = 255, A = 255 };

    private static Surface Source() {
      var bitmap = new Bitmap(160, 160);
      for (int y = 0; y < 160; ++y)
        for (int x = 0; x < 160; ++x)
          bitmap.SetPixel(x, y, Color.FromArgb(255, x, y, 200));
      return new Surface(bitmap);
    }

    private static SpiralTextEffectPlugin Effect(Surface src) {
      var effect = new SpiralTextEffectPlugin();
      effect.EnvironmentParameters.SourceSurface = src;
      effect.EnvironmentParameters.PrimaryColor = Red;
      return effect;
    }

    // Renders rect of src with the given settings into a new, transparent surface.
    private static Surface Render(Surface src, Rectangle rect, string text, bool clockwise = true) {
      var effect = Effect(src);
      PropertyCollection props = effect.CreatePropertyCollection();
      props["Amount1"].Value = text;
      // Amount3 and Amount10 get fixed values, so calls differ only in the text and in Amount9,
      // the direction.
      props["Amount3"].Value = 20;
      props["Amount9"].Value = clockwise;
      props["Amount10"].Value = 50;
      // A new Bitmap starts fully transparent, so any pixel the render does not write keeps alpha
      // 0.
      var dst = new Surface(new Bitmap(160, 160));
      effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
      effect.Render(new[] { rect }, 0, 1);
      return dst;
    }

    private static List<Point> Inked(Surface s, Rectangle rect) {
      var points = new List<Point>();
      for (int y = rect.Top; y < rect.Bottom; ++y)
        for (int x = rect.Left; x < rect.Right; ++x)
          if (s[x, y].Equals(Red)) points.Add(new Point(x, y));
      return points;
    }

    [Fact]
    public void IdentityComesFromTheAssemblyAndItsIcon() {
      var support = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(SpiralTextEffectPlugin), typeof(PluginSupportInfoAttribute));
      var info = (IPluginSupportInfo)Activator.CreateInstance(support.Type);
      Assert.Equal("SpiralText", info.DisplayName);
      Assert.Equal("Copyright © Plugin Author", info.Copyright);
      Assert.Equal(new Version(1, 4, 0, 0), info.Version);
      var effect = new SpiralTextEffectPlugin();
      Assert.Equal("SpiralText (Текст по спирали)", effect.Name);
      Assert.Equal("Text Formations", effect.SubMenuName);
      Assert.Equal(new Size(16, 16), effect.Image.Size);
    }

    [Fact]
    public void SettingsStartAtTheirDefaults() {
      PropertyCollection props = new SpiralTextEffectPlugin().CreatePropertyCollection();
      string[] fonts = new InstalledFontCollection().Families.Select(f => f.Name).ToArray();
      Assert.Equal(fonts, ((StaticListChoiceProperty)props["Amount2"]).ValueChoices.Select(f => ((FontFamily)f).Name));
      // Fifteen values in property order; the default font is the first installed family and the
      // vector defaults to (0, 0).
      var defaults = new object[] { "", fonts[0], 12, false, false, 0, false, Pair.Create(0.0, 0.0), true, 150, 5, 36, 6, 0.0, 0 };
      Assert.Equal(defaults, props.Select(p => p.Value is FontFamily f ? f.Name : p.Value));
    }

    [Fact]
    public void DialogLabelsEachControl() {
      Surface src = Source();
      var effect = Effect(src);
      ControlInfo ui = effect.CreateConfigUI(effect.CreatePropertyCollection());
      PropertyControlInfo text = ui.FindControlForPropertyName("Amount1");
      Assert.Equal("Текст", text.ControlValues[ControlInfoPropertyNames.DisplayName]);
      Assert.Equal(PropertyControlType.MultiLineText, text.ControlType);
      Assert.Equal("Жирный", ui.FindControlForPropertyName("Amount4").ControlValues[ControlInfoPropertyNames.Description]);
      Dictionary<object, string> fontNames = ui.FindControlForPropertyName("Amount2").ValueDisplayNames;
      Assert.All(new InstalledFontCollection().Families, f => Assert.Equal(f.Name, fontNames[f]));
      var underlay = (ImageResource)ui.FindControlForPropertyName("Amount8").ControlValues[ControlInfoPropertyNames.StaticImageUnderlay];
      // Assert.Same: the underlay holds the source surface's own bitmap, not a copy of it.
      Assert.Same(src.CreateAliasedBitmap(), underlay.Image);
    }

    [Fact]
    public void HelpTextNamesTheVersion() {
      // The same window collection a host builds: one help-content string of at most 65535
      // characters.
      var window = new PropertyCollection(new[] { new StringProperty(ControlInfoPropertyNames.WindowHelpContent, "", 65535) });
      new SpiralTextEffectPlugin().CustomizeConfigUIWindowProperties(window);
      Assert.Equal("SpiralText v1.4 (Текст по спирали)", window[ControlInfoPropertyNames.WindowHelpContent].Value);
    }

    [Fact]
    public void RenderDrawsTheTextInThePrimaryColourOverACopy() {
      Surface src = Source();
      Surface dst = Render(src, src.Bounds, "Spiral");
      Assert.True(Inked(dst, src.Bounds).Count > 20);
      // Corners match the source, so the render copies it wherever the text does not reach.
      Assert.Equal(src[0, 0], dst[0, 0]);
      Assert.Equal(src[159, 159], dst[159, 159]);
    }

    // The rules the render rests on.

    [Fact]
    public void EmptyTextLeavesAnExactCopy() {
      Surface src = Source();
      Surface dst = Render(src, src.Bounds, "");
      for (int y = 0; y < 160; ++y)
        for (int x = 0; x < 160; ++x)
          Assert.Equal(src[x, y], dst[x, y]);
    }

    [Fact]
    public void OnlyTheGivenRectangleIsWritten() {
      Surface src = Source();
      // Only columns 0 to 79 are rendered; columns 80 to 159 must keep the transparent start.
      var left = new Rectangle(0, 0, 80, 160);
      Surface dst = Render(src, left, "Spiral Spiral");
      Assert.NotEmpty(Inked(dst, left));
      for (int y = 0; y < 160; ++y)
        for (int x = 80; x < 160; ++x)
          Assert.Equal(0, dst[x, y].A);
    }

    [Fact]
    public void CounterClockwiseDrawsElsewhere() {
      Surface src = Source();
      List<Point> clockwise = Inked(Render(src, src.Bounds, "Spiral"), src.Bounds);
      List<Point> counter = Inked(Render(src, src.Bounds, "Spiral", false), src.Bounds);
      Assert.NotEmpty(counter);
      // Inked scans row by row in the same order, so the lists differ only if the sets of red
      // pixels differ.
      Assert.NotEqual(clockwise, counter);
    }
  }
}
