// Stand-in for Paint.NET's plug-in API (namespace PaintDotNet.IndirectUI), written from what SpiralText calls.
// It records what the effect says of each property's control, so that a host can read its dialog back.
using System.Collections.Generic;
using PaintDotNet.PropertySystem;

namespace PaintDotNet.IndirectUI {
  public enum ControlInfoPropertyNames {
    DisplayName,
    Description,
    ShowHeaderLine,
    StaticImageUnderlay,
    WindowHelpContent,
    SliderSmallChange,
    SliderLargeChange,
    UpDownIncrement,
    SliderSmallChangeX,
    SliderLargeChangeX,
    UpDownIncrementX,
    SliderSmallChangeY,
    SliderLargeChangeY,
    UpDownIncrementY
  }

  public enum PropertyControlType {
    MultiLineText
  }

  public class PropertyControlInfo {
    // null: the host's usual control for the property's type.
    public PropertyControlType? ControlType { get; set; }
    public Dictionary<ControlInfoPropertyNames, object> ControlValues { get; } = new Dictionary<ControlInfoPropertyNames, object>();
    public Dictionary<object, string> ValueDisplayNames { get; } = new Dictionary<object, string>();

    public void SetValueDisplayName(object value, string displayName) {
      ValueDisplayNames[value] = displayName;
    }
  }

  public class ControlInfo {
    private readonly Dictionary<string, PropertyControlInfo> controls = new Dictionary<string, PropertyControlInfo>();

    public ControlInfo(PropertyCollection props) {
      foreach (Property p in props) controls[p.Name] = new PropertyControlInfo();
    }

    public PropertyControlInfo FindControlForPropertyName(object propertyName) => controls[propertyName.ToString()];

    public void SetPropertyControlValue(object propertyName, ControlInfoPropertyNames controlValueName, object value) {
      FindControlForPropertyName(propertyName).ControlValues[controlValueName] = value;
    }

    public void SetPropertyControlType(object propertyName, PropertyControlType controlType) {
      FindControlForPropertyName(propertyName).ControlType = controlType;
    }
  }
}
