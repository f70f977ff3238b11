// Stand-in for Paint.NET's plug-in API (namespace PaintDotNet.Effects), written from what SpiralText calls.
// Paint.NET drives an effect through its protected members; the public calls below let a host do the same.
using System.Drawing;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.Effects {
  public enum EffectFlags {
    Configurable = 1
  }

  // Set by the host before the dialog is shown and the effect renders.
  public class EffectEnvironmentParameters {
    public Surface SourceSurface { get; set; }
    public ColorBgra PrimaryColor { get; set; }
  }

  public abstract class PropertyBasedEffect {
    /// <summary>
    /// The flags argument is dropped in this stub, while Paint.NET's Effect keeps the flags it is
    /// given.
    /// </summary>
    protected PropertyBasedEffect(string name, Image image, string subMenuName, EffectFlags flags) {
      Name = name;
      Image = image;
      SubMenuName = subMenuName;
    }

    public string Name { get; }
    public Image Image { get; }
    public string SubMenuName { get; }
    public EffectEnvironmentParameters EnvironmentParameters { get; } = new EffectEnvironmentParameters();
    protected RenderArgs DstArgs { get; private set; }
    protected RenderArgs SrcArgs { get; private set; }

    public static ControlInfo CreateDefaultConfigUI(PropertyCollection props) {
      return new ControlInfo(props);
    }

    public PropertyCollection CreatePropertyCollection() => OnCreatePropertyCollection();
    public ControlInfo CreateConfigUI(PropertyCollection props) => OnCreateConfigUI(props);
    public void CustomizeConfigUIWindowProperties(PropertyCollection props) => OnCustomizeConfigUIWindowProperties(props);
    public void SetRenderInfo(PropertyBasedEffectConfigToken token, RenderArgs dstArgs, RenderArgs srcArgs) => OnSetRenderInfo(token, dstArgs, srcArgs);
    public void Render(Rectangle[] rois, int startIndex, int length) => OnRender(rois, startIndex, length);

    protected abstract PropertyCollection OnCreatePropertyCollection();

    protected virtual ControlInfo OnCreateConfigUI(PropertyCollection props) {
      return CreateDefaultConfigUI(props);
    }

    protected virtual void OnCustomizeConfigUIWindowProperties(PropertyCollection props) {
    }

    protected virtual void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs) {
      DstArgs = dstArgs;
      SrcArgs = srcArgs;
    }

    protected abstract void OnRender(Rectangle[] rois, int startIndex, int length);
  }

  public class PropertyBasedEffectConfigToken {
    private readonly PropertyCollection props;

    public PropertyBasedEffectConfigToken(PropertyCollection props) {
      this.props = props;
    }

    public T GetProperty<T>(object name) where T : Property => (T)props[name];
  }
}
