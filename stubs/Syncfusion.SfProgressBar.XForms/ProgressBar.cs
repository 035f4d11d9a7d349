// Stand-in for Syncfusion.SfProgressBar.XForms: a linear progress bar with colours and colour ranges.
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.XForms.ProgressBar
{
    public enum EasingEffects { SinInOut }

    /// <summary>
    /// Nothing is drawn or animated: progress, colours, range colours and easing are only stored,
    /// unlike the library's bar, which paints the track and animates progress.
    /// </summary>
    public abstract class ProgressBarBase : View
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(double), typeof(ProgressBarBase), 0d);
        public static readonly BindableProperty MaximumProperty = BindableProperty.Create(nameof(Maximum), typeof(double), typeof(ProgressBarBase), 100d);
        public static readonly BindableProperty ProgressColorProperty = BindableProperty.Create(nameof(ProgressColor), typeof(Color), typeof(ProgressBarBase), Color.Default);
        public static readonly BindableProperty TrackColorProperty = BindableProperty.Create(nameof(TrackColor), typeof(Color), typeof(ProgressBarBase), Color.Default);
        public static readonly BindableProperty EasingEffectProperty = BindableProperty.Create(nameof(EasingEffect), typeof(EasingEffects), typeof(ProgressBarBase), EasingEffects.SinInOut);
        public static readonly BindableProperty RangeColorsProperty = BindableProperty.Create(nameof(RangeColors), typeof(RangeColorCollection), typeof(ProgressBarBase),
            propertyChanged: (b, o, n) => ((ProgressBarBase)b).InheritContext());

        public double Progress { get => (double)GetValue(ProgressProperty); set => SetValue(ProgressProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public Color ProgressColor { get => (Color)GetValue(ProgressColorProperty); set => SetValue(ProgressColorProperty, value); }
        public Color TrackColor { get => (Color)GetValue(TrackColorProperty); set => SetValue(TrackColorProperty, value); }
        public EasingEffects EasingEffect { get => (EasingEffects)GetValue(EasingEffectProperty); set => SetValue(EasingEffectProperty, value); }
        public RangeColorCollection RangeColors { get => (RangeColorCollection)GetValue(RangeColorsProperty); set => SetValue(RangeColorsProperty, value); }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            InheritContext();
        }

        void InheritContext()
        {
            foreach (var range in RangeColors ?? new RangeColorCollection())
                SetInheritedBindingContext(range, BindingContext);
        }
    }

    public class SfLinearProgressBar : ProgressBarBase
    {
        public static readonly BindableProperty TrackHeightProperty = BindableProperty.Create(nameof(TrackHeight), typeof(double), typeof(SfLinearProgressBar), 5d);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(SfLinearProgressBar), 0d);

        public double TrackHeight { get => (double)GetValue(TrackHeightProperty); set => SetValue(TrackHeightProperty, value); }
        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class RangeColorCollection : ObservableCollection<RangeColor>
    {
    }

    public class RangeColor : BindableObject
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.Create(nameof(Color), typeof(Color), typeof(RangeColor), Color.Default);
        public static readonly BindableProperty StartProperty = BindableProperty.Create(nameof(Start), typeof(double), typeof(RangeColor), 0d);
        public static readonly BindableProperty EndProperty = BindableProperty.Create(nameof(End), typeof(double), typeof(RangeColor), 0d);

        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public double Start { get => (double)GetValue(StartProperty); set => SetValue(StartProperty, value); }
        public double End { get => (double)GetValue(EndProperty); set => SetValue(EndProperty, value); }
    }
}
