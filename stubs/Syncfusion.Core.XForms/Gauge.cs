// Stand-in for Syncfusion.SfGauge.XForms: a circular gauge with scales and range pointers.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfGauge.XForms
{
    public enum ScaleDirection { Clockwise }

    public enum RangeCap { None, End }

    /// <summary>
    /// Nothing is drawn: the gauge only holds its scales and pointers, unlike the library, which
    /// renders the rim and the range pointers.
    /// </summary>
    public class SfCircularGauge : View
    {
        public IList<Scale> Scales { get; } = new List<Scale>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var scale in Scales)
                foreach (var pointer in scale.Pointers)
                    SetInheritedBindingContext(pointer, BindingContext);
        }
    }

    public class Scale
    {
        public bool ShowLabels { get; set; }
        public bool ShowTicks { get; set; }
        public double RimThickness { get; set; }
        public double RadiusFactor { get; set; }
        public Color RimColor { get; set; }
        public double StartAngle { get; set; }
        public double SweepAngle { get; set; }
        public double StartValue { get; set; }
        public double EndValue { get; set; }
        public double Interval { get; set; }
        public ScaleDirection Direction { get; set; }
        public IList<Pointer> Pointers { get; } = new List<Pointer>();
    }

    public abstract class Pointer : BindableObject
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Pointer), 0d);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    public class RangePointer : Pointer
    {
        public double Offset { get; set; }
        public double Thickness { get; set; }
        public RangeCap RangeCap { get; set; }
        public Color Color { get; set; }
    }
}
