/*
 * Renders text along a spiral as a Paint.NET effect. OnCreatePropertyCollection defines fifteen
 * settings and OnCreateConfigUI labels them. OnSetRenderInfo copies the chosen token values into
 * the private fields, and OnRender passes each region of interest to Render, which reads those
 * fields. Render first copies the rectangle's source pixels. It then draws the text, repeated the
 * chosen number of times, one character at a time. Each character is turned a fixed angle step
 * around the chosen center and pulled inward by the line spacing, so the characters trace a
 * spiral.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.PropertySystem;
using PaintDotNet.IndirectUI;

namespace SpiralTextEffect {
  [PluginSupportInfo(typeof(SpiralTextEffect.PluginSupportInfo), DisplayName = "SpiralText")]
  public class SpiralTextEffectPlugin : PropertyBasedEffect {
    /// <summary>
    /// Name passed to the base constructor as the effect's title.
    /// </summary>
    public static string StaticName {
      get {
        return "SpiralText (Текст по спирали)";
      }
    }

    /// <summary>
    /// Loads a new bitmap on each call from the embedded resource "Spiral Text.png", located
    /// through this type's assembly and namespace.
    /// </summary>
    public static Image StaticIcon {
      get {
        return new Bitmap(typeof(SpiralTextEffectPlugin), "Spiral Text.png");
      }
    }

    /// <summary>
    /// As read in OnSetRenderInfo, Amount1 to Amount15 map to text, font family, size, bold,
    /// italic, shrink factor, grow flag, center, clockwise, radius, repetitions, density, line
    /// spacing, start angle and fine offset.
    /// </summary>
    public enum PropertyNames {
      Amount1,
      Amount2,
      Amount3,
      Amount4,
      Amount5,
      Amount6,
      Amount7,
      Amount8,
      Amount9,
      Amount10,
      Amount11,
      Amount12,
      Amount13,
      Amount14,
      Amount15
    }

    /// <summary>
    /// These defaults last only until OnSetRenderInfo overwrites each field from the token.
    /// </summary>
    private string text = "";
    private FontFamily fontFamily = new FontFamily("Arial");
    private int fontSize = 12;
    private bool bold = false;
    private bool italic = false;
    private int shrinkFactor = 0;
    private bool growWithDistance = false;
    private Pair<double, double> center = Pair.Create(0.0, 0.0);
    private bool clockwise = true;
    private int radius = 150;
    private int repetitions = 5;
    private int density = 36;
    private int lineSpacing = 6;
    private double startAngle = 0.0;
    private int fineOffset = 0;

    public SpiralTextEffectPlugin()
        : base(StaticName, StaticIcon, "Text Formations", EffectFlags.Configurable) {
    }

    /// <summary>
    /// Settings are added in the same order as PropertyNames. Each Int32 or Double property takes a
    /// default, a minimum and a maximum, so density runs from 1 to 180 with a default of 36. It is
    /// never zero, which Render relies on when it divides 360 by it.
    /// </summary>
    protected override PropertyCollection OnCreatePropertyCollection() {
      List<Property> props = new List<Property>();

      props.Add(new StringProperty(PropertyNames.Amount1, "", 512));
      // The choices are the installed font families, and index 0 is the default, so the default
      // font is whichever family the system lists first.
      FontFamily[] ff = new InstalledFontCollection().Families;
      props.Add(new StaticListChoiceProperty(PropertyNames.Amount2, ff, 0, false));
      props.Add(new Int32Property(PropertyNames.Amount3, 12, 8, 288));
      props.Add(new BooleanProperty(PropertyNames.Amount4, false));
      props.Add(new BooleanProperty(PropertyNames.Amount5, false));
      props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 288));
      props.Add(new BooleanProperty(PropertyNames.Amount7, false));
      // Center is a vector from (-1,-1) to (1,1) with (0,0) as the default, and Render maps (0,0)
      // to the middle of the image.
      props.Add(new DoubleVectorProperty(PropertyNames.Amount8, Pair.Create(0.0, 0.0), Pair.Create(-1.0, -1.0), Pair.Create(1.0, 1.0)));
      props.Add(new BooleanProperty(PropertyNames.Amount9, true));
      props.Add(new Int32Property(PropertyNames.Amount10, 150, 0, 1000));
      props.Add(new Int32Property(PropertyNames.Amount11, 5, 1, 100));
      props.Add(new Int32Property(PropertyNames.Amount12, 36, 1, 180));
      props.Add(new Int32Property(PropertyNames.Amount13, 6, 0, 100));
      props.Add(new DoubleProperty(PropertyNames.Amount14, 0.0, -180.0, 180.0));
      props.Add(new Int32Property(PropertyNames.Amount15, 0, -100, 100));

      return new PropertyCollection(props);
    }

    /// <summary>
    /// Starts from the default controls, then sets captions, control types and step sizes for each
    /// property. Boolean properties get an empty display name, with their caption placed in
    /// Description instead.
    /// </summary>
    protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
      ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

      // Текст
      configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Текст");
      configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.MultiLineText);
      configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.ShowHeaderLine, true);

      // Шрифт
      configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Шрифт");
      // Labels each font choice with its family name. The list is rebuilt from
      // InstalledFontCollection, so it has to enumerate the same families as the choice list built
      // in OnCreatePropertyCollection.
      PropertyControlInfo fontFamilyControl = configUI.FindControlForPropertyName(PropertyNames.Amount2);
      FontFamily[] ff = new InstalledFontCollection().Families;
      foreach (FontFamily family in ff) {
        fontFamilyControl.SetValueDisplayName(family, family.Name);
      }

      // Размер
      configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, "Размер шрифта");

      // Жирный
      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Жирный");

      // Курсив
      configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.Description, "Курсив");

      // Коэффициент
      configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, "Коэффициент уменьшения шрифта при удалении от центра");

      // Увеличивать
      configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount7, ControlInfoPropertyNames.Description, "Увеличивать шрифт при удалении от центра");

      // Центр
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.DisplayName, "Центр");
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChangeX, 0.05);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChangeX, 0.25);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrementX, 0.01);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderSmallChangeY, 0.05);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.SliderLargeChangeY, 0.25);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.UpDownIncrementY, 0.01);
      // Shows the current source image behind the center picker, so the spiral center can be
      // placed on it.
      Surface src = this.EnvironmentParameters.SourceSurface;
      Bitmap bitmap = src.CreateAliasedBitmap();
      ImageResource img = ImageResource.FromImage(bitmap);
      configUI.SetPropertyControlValue(PropertyNames.Amount8, ControlInfoPropertyNames.StaticImageUnderlay, img);

      // По часовой стрелке
      configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.DisplayName, string.Empty);
      configUI.SetPropertyControlValue(PropertyNames.Amount9, ControlInfoPropertyNames.Description, "По часовой стрелке");

      // Радиус
      configUI.SetPropertyControlValue(PropertyNames.Amount10, ControlInfoPropertyNames.DisplayName, "Радиус");

      // Повторения
      configUI.SetPropertyControlValue(PropertyNames.Amount11, ControlInfoPropertyNames.DisplayName, "Повторения");

      // Плотность распределения
      configUI.SetPropertyControlValue(PropertyNames.Amount12, ControlInfoPropertyNames.DisplayName, "Плотность распределения");

      // Междустрочный интервал
      configUI.SetPropertyControlValue(PropertyNames.Amount13, ControlInfoPropertyNames.DisplayName, "Междустрочный интервал");

      // Угол начала
      configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.DisplayName, "Угол начала");
      configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.SliderLargeChange, 0.25);
      configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.SliderSmallChange, 0.05);
      configUI.SetPropertyControlValue(PropertyNames.Amount14, ControlInfoPropertyNames.UpDownIncrement, 0.01);

      // Точная настройка
      configUI.SetPropertyControlValue(PropertyNames.Amount15, ControlInfoPropertyNames.DisplayName, "Точная настройка");

      return configUI;
    }

    /// <summary>
    /// Copies each token value into its matching field before rendering. The font family is
    /// recreated by name. A family that lacks the Regular style shows a message box and falls back
    /// to Arial; this check uses Regular whatever the bold and italic choices are.
    /// </summary>
    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
      text = newToken.GetProperty<StringProperty>(PropertyNames.Amount1).Value;
      FontFamily ff = (FontFamily)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
      fontFamily = new FontFamily(ff.Name);
      string errorPrefix = " You can not use Font-";
      string errorSuffix = " . \n It does not support FontStyle-Regular.\n Changes Font-Arial";
      if (!fontFamily.IsStyleAvailable(FontStyle.Regular)) {
        MessageBox.Show(errorPrefix + fontFamily.Name + errorSuffix, "Font Error");
        fontFamily = new FontFamily("Arial");
      }
      fontSize = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
      bold = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
      italic = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
      shrinkFactor = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
      growWithDistance = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
      center = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount8).Value;
      clockwise = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9).Value;
      radius = newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value;
      repetitions = newToken.GetProperty<Int32Property>(PropertyNames.Amount11).Value;
      density = newToken.GetProperty<Int32Property>(PropertyNames.Amount12).Value;
      lineSpacing = newToken.GetProperty<Int32Property>(PropertyNames.Amount13).Value;
      startAngle = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount14).Value;
      fineOffset = newToken.GetProperty<Int32Property>(PropertyNames.Amount15).Value;
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    /// <summary>
    /// Sets the text shown by the help button of the effect dialog.
    /// </summary>
    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
      // Add help button to effect UI
      props[ControlInfoPropertyNames.WindowHelpContent].Value = "SpiralText v1.4 (Текст по спирали)";
      base.OnCustomizeConfigUIWindowProperties(props);
    }
    /// <summary>
    /// Renders each rectangle from rois[startIndex] through rois[startIndex + length - 1] on its
    /// own.
    /// </summary>
    protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
      if (length == 0) return;
      for (int i = startIndex; i < startIndex + length; ++i) {
        Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
      }
    }

    /// <summary>
    /// Restores the rectangle from the source, then draws the whole spiral clipped to that
    /// rectangle. Each call therefore recomputes every character and rotation from scratch. Each
    /// call also builds its own Graphics, so transforms built up in one rectangle do not carry over
    /// into the next.
    /// </summary>
    private void Render(Surface dst, Surface src, Rectangle rect) {
      ColorBgra CurrentColorPrimary = EnvironmentParameters.PrimaryColor;
      using SolidBrush primaryBrush = new SolidBrush(Color.FromArgb(CurrentColorPrimary.A, CurrentColorPrimary.R, CurrentColorPrimary.G, CurrentColorPrimary.B));

      // Right and Bottom of the full surface bounds, so the center is measured against the whole
      // image rather than against rect.
      int width = dst.Bounds.Right;
      int height = dst.Bounds.Bottom;

      // Maps center from [-1,1] to [0,1]. With (0,0) on an 800 x 600 image, x0 = 400 and y0 = 300.
      double xcenter = (center.First + 1d) / 2;
      double ycenter = (center.Second + 1d) / 2;

      int x0 = (int)Math.Round(xcenter * width);
      int y0 = (int)Math.Round(ycenter * height);

      using RenderArgs renderArgs = new RenderArgs(dst);
      Graphics graphics = renderArgs.Graphics;
      graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
      // Clipping keeps the drawing inside this rectangle, so pixels of other rectangles are not
      // touched.
      graphics.SetClip(rect);

      int textLength = text.Length;
      // Holds one single-character string per character of the repeated text; its length is zero
      // when text is empty.
      string[] charArrayText = new string[repetitions * textLength];
      int newSize = 0;
      string repeatedText = "";
      int clampedShrinkFactor = shrinkFactor;

      // Source pixels are copied first, so the characters are drawn over an unchanged copy of the
      // image.
      for (int y = rect.Top; y < rect.Bottom; ++y) {
        for (int x = rect.Left; x < rect.Right; ++x) {
          dst[x, y] = src[x, y];
        }
      }

      if (text != "") {
        for (int i = 0; i < repetitions; ++i)
          repeatedText = repeatedText + text;

        int sizeStr = textLength * repetitions;
        for (int i = 0; i < sizeStr; ++i)
          charArrayText[i] = repeatedText.Substring(i, 1);

        float rotateBegin = (float)startAngle;
        // Angle step per character: density 36 gives 10 degrees, so 36 characters make one full
        // turn.
        float rotateAngle = 360;
        rotateAngle /= density;
        // The origin is moved to the spiral center first, so every later rotation turns around
        // that center. RotateTransform calls accumulate, so each character adds one step to the
        // previous rotation.
        graphics.TranslateTransform(x0, y0);
        FontStyle style = FontStyle.Regular;
        if (bold == false && italic == true) style = FontStyle.Italic;
        if (bold == true && italic == false) style = FontStyle.Bold;
        if (bold == true && italic == true) style = FontStyle.Bold | FontStyle.Italic;
        for (int i = 0; i < sizeStr; ++i) {
          // Keeps the divisor fontSize - clampedShrinkFactor at 1 or more.
          if (clampedShrinkFactor >= fontSize) clampedShrinkFactor = fontSize - 1;
          // Integer division lowers the size by one point every (fontSize - clampedShrinkFactor)
          // characters. For example, fontSize 12 and shrinkFactor 6 give size 12 for i = 0..5 and
          // 11 for i = 6..11. With growWithDistance the count runs from the end, so the sizes rise
          // along the text instead.
          if (!growWithDistance)
            newSize = fontSize - i / (fontSize - clampedShrinkFactor);
          else
            newSize = fontSize - (sizeStr - i) / (fontSize - clampedShrinkFactor);
          // A shrinkFactor of 0 keeps every character at fontSize, and any size of zero or below
          // is raised to 1.
          if (shrinkFactor == 0) newSize = fontSize;
          if (newSize <= 0) newSize = 1;
          using Font charFont = new Font(fontFamily, newSize, style);
          // The measured size is used to center the character on its anchor point in the
          // DrawString calls.
          Size charSize = TextRenderer.MeasureText(charArrayText[i], charFont);
          if (clockwise) {
            // Before the first character, the transform is turned back one step and then forward
            // by startAngle. After the next line's step, the first character therefore sits at
            // startAngle.
            if (i == 0)
              graphics.RotateTransform(-rotateAngle + rotateBegin);
            // The integer shift pulls each character toward the center, which forms the spiral.
            // With lineSpacing 6, shift is 0 at i = 0 and 6 at i = 10, so a radius of 150 becomes
            // 144 after ten characters.
            int shift = i * lineSpacing / 10;
            graphics.RotateTransform(rotateAngle);
            // Draws the character above the rotated origin at distance radius - shift, with
            // fineOffset moving it sideways.
            graphics.DrawString(charArrayText[i], charFont, primaryBrush, fineOffset - charSize.Width / 2, -charSize.Height / 2 - radius + shift);
          } else {
            // Mirrors the clockwise branch. The steps are negative, the first character lands at
            // -startAngle, and characters are drawn below the origin at distance radius - shift.
            if (i == 0)
              graphics.RotateTransform(+rotateAngle - rotateBegin);
            int shift = i * lineSpacing / 10;
            graphics.RotateTransform(-rotateAngle);
            graphics.DrawString(charArrayText[i], charFont, primaryBrush, fineOffset - charSize.Width / 2, -charSize.Height / 2 + radius - shift);
          }
        }
      }
    }
  }
}
