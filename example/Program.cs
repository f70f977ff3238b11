// Does Paint.NET's part for SpiralText, through the stand-in in stubs/PaintDotNet: loads IN.png,
// shows what the plug-in says of itself and its dialog, applies AmountN=value settings,
// renders the whole image and saves it as OUT.png.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using PaintDotNet;
using PaintDotNet.Effects;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;
using SpiralTextEffect;

namespace SpiralTextHost {
  public static class Program {
    /// <summary>
    /// Exit codes: 2 for missing paths, 1 for a setting its property refuses, 0 once the image is
    /// written; an unknown setting name or a bad number ends in an unhandled exception instead.
    /// </summary>
    public static int Main(string[] args) {
      if (args.Length < 2) {
        Console.Error.WriteLine("usage: SpiralTextHost.exe IN.png OUT.png [AmountN=value ...]");
        return 2;
      }
      var support = (PluginSupportInfoAttribute)Attribute.GetCustomAttribute(typeof(SpiralTextEffectPlugin), typeof(PluginSupportInfoAttribute));
      var info = (IPluginSupportInfo)Activator.CreateInstance(support.Type);
      Console.WriteLine($"{info.DisplayName} {info.Version} by {info.Author}, {info.Copyright}, {info.WebsiteUri}");

      var effect = new SpiralTextEffectPlugin();
      Console.WriteLine($"{effect.Name} in {effect.SubMenuName}, icon {effect.Image.Width}x{effect.Image.Height}");

      Surface src;
      // Image.FromFile keeps the file locked until it is disposed, so its pixels are copied into a
      // new Bitmap that outlives the using block.
      using (Image image = Image.FromFile(args[0])) src = new Surface(new Bitmap(image));
      effect.EnvironmentParameters.SourceSurface = src;
      // B, G and R stay 0, so the primary colour is opaque black.
      effect.EnvironmentParameters.PrimaryColor = new ColorBgra { A = 255 };

      PropertyCollection props = effect.CreatePropertyCollection();
      ControlInfo configUI = effect.CreateConfigUI(props);
      foreach (Property p in props) {
        PropertyControlInfo control = configUI.FindControlForPropertyName(p.Name);
        // An empty DisplayName falls back to Description; a control with no DisplayName entry at
        // all throws, as the dictionary indexer does on a missing key.
        object label = control.ControlValues[ControlInfoPropertyNames.DisplayName];
        if ((string)label == "") label = control.ControlValues[ControlInfoPropertyNames.Description];
        string names = control.ValueDisplayNames.Count > 0 ? $", {control.ValueDisplayNames.Count} value names" : "";
        Console.WriteLine($"{p.Name}: {control.ControlType?.ToString() ?? "default"} control \"{label}\" = {Show(p.Value)}{names}");
      }

      var window = new PropertyCollection(new[] { new StringProperty(ControlInfoPropertyNames.WindowHelpContent, "", 65535) });
      effect.CustomizeConfigUIWindowProperties(window);
      Console.WriteLine("help: " + window[ControlInfoPropertyNames.WindowHelpContent].Value);

      try {
        foreach (string setting in args.Skip(2)) {
          // Only the first '=' splits, so "Amount1=a=b" sets Amount1 to "a=b".
          string[] pair = setting.Split(new[] { '=' }, 2);
          Property p = props[pair[0]];
          if (p is StaticListChoiceProperty fonts) {
            // An unknown font name gives null, which is not among the choices, so the setter
            // throws and Main returns 1.
            p.Value = fonts.ValueChoices.FirstOrDefault(f => ((FontFamily)f).Name == pair[1]);
          } else if (p is DoubleVectorProperty) {
            // "0.5,-0.25" becomes the pair (0.5, -0.25), read in invariant culture.
            double[] xy = pair[1].Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            p.Value = Pair.Create(xy[0], xy[1]);
          } else {
            // The text is converted to the current value's type: "20" becomes an int and "true" a
            // bool; a value out of range is refused by the setter.
            p.Value = Convert.ChangeType(pair[1], p.Value.GetType(), CultureInfo.InvariantCulture);
          }
        }
      } catch (ArgumentOutOfRangeException e) {
        Console.Error.WriteLine(e.Message);
        return 1;
      }

      var dst = new Surface(new Bitmap(src.Bounds.Width, src.Bounds.Height));
      // The token wraps the same collection edited above, so the settings reach the render.
      effect.SetRenderInfo(new PropertyBasedEffectConfigToken(props), new RenderArgs(dst), new RenderArgs(src));
      effect.Render(new[] { src.Bounds }, 0, 1);
      dst.CreateAliasedBitmap().Save(args[1], ImageFormat.Png);
      Console.WriteLine("wrote " + args[1]);
      return 0;
    }

    /// <summary>
    /// Prints fonts by name and vectors as x,y, the same syntax the settings accept.
    /// </summary>
    private static string Show(object value) {
      if (value is FontFamily font) return font.Name;
      if (value is Pair<double, double> xy) return FormattableString.Invariant($"{xy.First},{xy.Second}");
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
