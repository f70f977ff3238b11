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
    public static string StaticName {
      get {
        return "SpiralText (Текст по спирали)";
      }
    }

    public static Image StaticIcon {
      get {
        return new Bitmap(typeof(SpiralTextEffectPlugin), "Spiral Text.png");
      }
    }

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

    private string Amount1 = "";
    private FontFamily Amount2 = new FontFamily("Arial");
    private int Amount3 = 12;
    private bool Amount4 = false;
    private bool Amount5 = false;
    private int Amount6 = 0;
    private bool Amount7 = false;
    private Pair<double, double> Amount8 = Pair.Create(0.0, 0.0);
    private bool Amount9 = true;
    private int Amount10 = 150;
    private int Amount11 = 5;
    private int Amount12 = 36;
    private int Amount13 = 6;
    private double Amount14 = 0.0;
    private int Amount15 = 0;

    public SpiralTextEffectPlugin()
        : base(StaticName, StaticIcon, "Text Formations", EffectFlags.Configurable) {
    }

    protected override PropertyCollection OnCreatePropertyCollection() {
      List<Property> props = new List<Property>();

      props.Add(new StringProperty(PropertyNames.Amount1, "", 512));
      FontFamily[] ff = new InstalledFontCollection().Families;
      props.Add(new StaticListChoiceProperty(PropertyNames.Amount2, (object[])ff, 0, false));
      props.Add(new Int32Property(PropertyNames.Amount3, 12, 8, 288));
      props.Add(new BooleanProperty(PropertyNames.Amount4, false));
      props.Add(new BooleanProperty(PropertyNames.Amount5, false));
      props.Add(new Int32Property(PropertyNames.Amount6, 0, 0, 288));
      props.Add(new BooleanProperty(PropertyNames.Amount7, false));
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

    protected override ControlInfo OnCreateConfigUI(PropertyCollection props) {
      ControlInfo configUI = PropertyBasedEffect.CreateDefaultConfigUI(props);

      // Текст
      configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Текст");
      configUI.SetPropertyControlType(PropertyNames.Amount1, PropertyControlType.MultiLineText);
      configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.ShowHeaderLine, true);

      // Шрифт
      configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, "Шрифт");
      PropertyControlInfo Amount2PropertyControl = configUI.FindControlForPropertyName(PropertyNames.Amount2);
      FontFamily[] ff = new InstalledFontCollection().Families;
      foreach (FontFamily s in ff) {
        Amount2PropertyControl.SetValueDisplayName(s, s.Name);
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

    protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
      Amount1 = newToken.GetProperty<StringProperty>(PropertyNames.Amount1).Value;
      FontFamily ff = (FontFamily)newToken.GetProperty<StaticListChoiceProperty>(PropertyNames.Amount2).Value;
      Amount2 = new FontFamily(ff.Name);
      string errorPrefix = " You can not use Font-";
      string errorSuffix = " . \n It does not support FontStyle-Regular.\n Changes Font-Arial";
      if (!Amount2.IsStyleAvailable(FontStyle.Regular)) {
        MessageBox.Show(errorPrefix + Amount2.Name + errorSuffix, "Font Error");
        Amount2 = new FontFamily("Arial");
      }
      Amount3 = newToken.GetProperty<Int32Property>(PropertyNames.Amount3).Value;
      Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
      Amount5 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount5).Value;
      Amount6 = newToken.GetProperty<Int32Property>(PropertyNames.Amount6).Value;
      Amount7 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount7).Value;
      Amount8 = newToken.GetProperty<DoubleVectorProperty>(PropertyNames.Amount8).Value;
      Amount9 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount9).Value;
      Amount10 = newToken.GetProperty<Int32Property>(PropertyNames.Amount10).Value;
      Amount11 = newToken.GetProperty<Int32Property>(PropertyNames.Amount11).Value;
      Amount12 = newToken.GetProperty<Int32Property>(PropertyNames.Amount12).Value;
      Amount13 = newToken.GetProperty<Int32Property>(PropertyNames.Amount13).Value;
      Amount14 = newToken.GetProperty<DoubleProperty>(PropertyNames.Amount14).Value;
      Amount15 = newToken.GetProperty<Int32Property>(PropertyNames.Amount15).Value;
      base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
    }

    protected override void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
      // Add help button to effect UI
      props[ControlInfoPropertyNames.WindowHelpContent].Value = "SpiralText v1.4 (Текст по спирали)";
      base.OnCustomizeConfigUIWindowProperties(props);
    }
    protected override void OnRender(Rectangle[] rois, int startIndex, int length) {
      if (length == 0) return;
      for (int i = startIndex; i < startIndex + length; ++i) {
        Render(this.DstArgs.Surface, this.SrcArgs.Surface, rois[i]);
      }
    }

    private void Render(Surface dst, Surface src, Rectangle rect) {
      ColorBgra CurrentColorPrimary = EnvironmentParameters.PrimaryColor;
      using SolidBrush Brush_PC = new SolidBrush(Color.FromArgb(CurrentColorPrimary.A, CurrentColorPrimary.R, CurrentColorPrimary.G, CurrentColorPrimary.B));

      int width = dst.Bounds.Right;
      int height = dst.Bounds.Bottom;

      double xcenter = (Amount8.First + 1d) / 2;
      double ycenter = (Amount8.Second + 1d) / 2;

      int x0 = (int)Math.Round(xcenter * width);
      int y0 = (int)Math.Round(ycenter * height);

      using RenderArgs renderArgs = new RenderArgs(dst);
      Graphics Graphics = renderArgs.Graphics;
      Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
      Graphics.SetClip(rect);

      int la = Amount1.Length;
      string[] charArrayText = new string[Amount11 * la];
      int newSize = 0;
      int symbolCount = 0;
      string Amount1array = "";
      int Amount6b = Amount6;

      for (int y = rect.Top; y < rect.Bottom; ++y) {
        for (int x = rect.Left; x < rect.Right; ++x) {
          dst[x, y] = src[x, y];
        }
      }

      if (Amount1 != "") {
        for (int i = 0; i < Amount11; ++i)
          Amount1array = Amount1array + Amount1;

        int sizeStr = la * Amount11;
        for (int i = 0; i < sizeStr; ++i)
          charArrayText[i] = Amount1array.Substring(i, 1);

        float rotateBegin = 360;
        rotateBegin = (float)Amount14;
        float rotateAngle = 360;
        rotateAngle /= Amount12;
        Graphics.TranslateTransform(x0, y0);
        for (int i = 0; i < sizeStr; ++i) {
          if (Amount6b >= Amount3) Amount6b = Amount3 - 1;
          if (!Amount7)
            newSize = Amount3 - i / (Amount3 - Amount6b);
          else
            newSize = Amount3 - (sizeStr - i) / (Amount3 - Amount6b);
          if (Amount6 == 0) newSize = Amount3;
          if (newSize <= 0) newSize = 1;
          FontStyle style = FontStyle.Regular;
          if (Amount4 == false && Amount5 == true) style = FontStyle.Italic;
          if (Amount4 == true && Amount5 == false) style = FontStyle.Bold;
          if (Amount4 == true && Amount5 == true) style = FontStyle.Bold | FontStyle.Italic;
          using Font Font_H = new Font(Amount2, newSize, style);
          Size Size_H = TextRenderer.MeasureText(charArrayText[i], Font_H);
          if (Amount9) {
            if (i == 0)
              Graphics.RotateTransform(-rotateAngle + rotateBegin);
            int s = i * Amount13 / 10;
            Graphics.RotateTransform(rotateAngle);
            Graphics.DrawString(charArrayText[i], Font_H, Brush_PC, Amount15 - Size_H.Width / 2, -Size_H.Height / 2 - Amount10 + s);
          } else if (Amount9 == false) {
            if (i == 0)
              Graphics.RotateTransform(+rotateAngle - rotateBegin);
            int n = i * Amount13 / 10;
            Graphics.RotateTransform(-rotateAngle);
            Graphics.DrawString(charArrayText[i], Font_H, Brush_PC, Amount15 - Size_H.Width / 2, -Size_H.Height / 2 + Amount10 - n);
          }
        }
      }
    }
  }
}
