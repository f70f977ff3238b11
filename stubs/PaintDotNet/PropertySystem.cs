// Stand-in for Paint.NET's plug-in API (namespace PaintDotNet.PropertySystem), written from what SpiralText calls.
// A property refuses, with ArgumentOutOfRangeException, any value that Paint.NET's dialog could never set.
using System;
using System.Collections;
using System.Collections.Generic;

namespace PaintDotNet.PropertySystem {
  public class Property {
    private readonly Func<object, bool> accepts;
    private object value;

    protected Property(object name, object defaultValue, Func<object, bool> accepts) {
      Name = name.ToString();
      this.accepts = accepts;
      Value = defaultValue;
    }

    public string Name { get; }

    public object Value {
      get => value;
      set {
        if (!accepts(value)) throw new ArgumentOutOfRangeException(Name, value, "The property " + Name + " does not allow this value.");
        this.value = value;
      }
    }
  }

  public class Property<T> : Property {
    public Property(object name, T defaultValue, Func<T, bool> accepts)
        : base(name, defaultValue, v => v is T t && accepts(t)) {
    }

    public new T Value {
      get => (T)base.Value;
      set => base.Value = value;
    }
  }

  public class StringProperty : Property<string> {
    public StringProperty(object name, string defaultValue, int maxLength)
        : base(name, defaultValue, v => v.Length <= maxLength) {
    }
  }

  public class BooleanProperty : Property<bool> {
    public BooleanProperty(object name, bool defaultValue)
        : base(name, defaultValue, v => true) {
    }
  }

  public class Int32Property : Property<int> {
    public Int32Property(object name, int defaultValue, int minValue, int maxValue)
        : base(name, defaultValue, v => v >= minValue && v <= maxValue) {
    }
  }

  public class DoubleProperty : Property<double> {
    public DoubleProperty(object name, double defaultValue, double minValue, double maxValue)
        : base(name, defaultValue, v => v >= minValue && v <= maxValue) {
    }
  }

  public class DoubleVectorProperty : Property<Pair<double, double>> {
    public DoubleVectorProperty(object name, Pair<double, double> defaultValue, Pair<double, double> minValues, Pair<double, double> maxValues)
        : base(name, defaultValue, v => v.First >= minValues.First && v.First <= maxValues.First
                                     && v.Second >= minValues.Second && v.Second <= maxValues.Second) {
    }
  }

  public class StaticListChoiceProperty : Property<object> {
    /// <summary>
    /// readOnly is ignored in this stub, so the property stays writable; in Paint.NET a read-only
    /// property refuses changes to its value.
    /// </summary>
    public StaticListChoiceProperty(object name, object[] valueChoices, int defaultChoiceIndex, bool readOnly)
        : base(name, valueChoices[defaultChoiceIndex], v => Array.IndexOf(valueChoices, v) >= 0) {
      ValueChoices = valueChoices;
    }

    public object[] ValueChoices { get; }
  }

  public class PropertyCollection : IEnumerable<Property> {
    private readonly List<Property> props;

    public PropertyCollection(IEnumerable<Property> props) {
      this.props = new List<Property>(props);
    }

    public Property this[object name] => props.Find(p => p.Name == name.ToString());

    public IEnumerator<Property> GetEnumerator() => props.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
