using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Core;
using Garlarel.Mobile.Exceptions;
using Garlarel.Mobile.Helpers;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.ViewModels;
using Garlarel.SDK.Core;
using Garlarel.SDK.Enums;
using Garlarel.SDK.Http.Models;
using Garlarel.SDK.Models;
using Newtonsoft.Json;
using Syncfusion.XForms.Graphics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulatorResultPage : CustomContentPage, INavigable
    {
    }
}
