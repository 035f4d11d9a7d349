// Stand-in for Syncfusion.SfImageEditor.XForms: an image view with zoom settings and a toolbar setting.
using Xamarin.Forms;

namespace Syncfusion.SfImageEditor.XForms
{
    public enum PanningMode { SingleFinger }

    /// <summary>
    /// Zoom, panning and toolbar values are only stored, so the image can't be zoomed, panned or
    /// edited and no toolbar appears, unlike the library's editor.
    /// </summary>
    public class SfImageEditor : Image
    {
        public static readonly BindableProperty EnableZoomingProperty = BindableProperty.Create(nameof(EnableZooming), typeof(bool), typeof(SfImageEditor), false);
        public static readonly BindableProperty MaximumZoomLevelProperty = BindableProperty.Create(nameof(MaximumZoomLevel), typeof(double), typeof(SfImageEditor), 4d);
        public static readonly BindableProperty PanningModeProperty = BindableProperty.Create(nameof(PanningMode), typeof(PanningMode), typeof(SfImageEditor), PanningMode.SingleFinger);
        public static readonly BindableProperty ToolbarSettingsProperty = BindableProperty.Create(nameof(ToolbarSettings), typeof(ToolbarSettings), typeof(SfImageEditor));

        public bool EnableZooming { get => (bool)GetValue(EnableZoomingProperty); set => SetValue(EnableZoomingProperty, value); }
        public double MaximumZoomLevel { get => (double)GetValue(MaximumZoomLevelProperty); set => SetValue(MaximumZoomLevelProperty, value); }
        public PanningMode PanningMode { get => (PanningMode)GetValue(PanningModeProperty); set => SetValue(PanningModeProperty, value); }
        public ToolbarSettings ToolbarSettings { get => (ToolbarSettings)GetValue(ToolbarSettingsProperty); set => SetValue(ToolbarSettingsProperty, value); }
    }

    public class ToolbarSettings : BindableObject
    {
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(ToolbarSettings), true);

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
    }
}
