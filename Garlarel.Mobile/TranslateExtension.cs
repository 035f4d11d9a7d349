/*
 * XAML markup extension that looks up the Text key in the embedded AppResources resource set and
 * returns the localized string, falling back to the key itself when no entry is found.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Garlarel.Mobile.Resx;

namespace Garlarel.Mobile
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension
    {
        #region Constants

        const string ResourceId = "Garlarel.Mobile.Resx.AppResources";

        #endregion

        #region Fields
        /// <summary>
        /// Created on the first lookup and shared by all instances, so the resource set is loaded
        /// only once.
        /// </summary>
        private static readonly Lazy<ResourceManager> ResMgr = new Lazy<ResourceManager>(
        () => new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly));

        readonly CultureInfo ci;
        #endregion
        #region Constructors
        public TranslateExtension()
        {
            if (Device.RuntimePlatform == "iOS" || Device.RuntimePlatform == "Android")
            {
                // On other platforms ci stays null and GetString uses the current UI culture.
                ci = new CultureInfo("fr-BE");
            }
        }
        #endregion
        #region Methods
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // An unset Text yields an empty string instead of a resource lookup.
            if (Text == null)
                return string.Empty;

            var translation = ResMgr.Value.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text; // returns the key, which GETS DISPLAYED TO THE USER
            }
            return translation;
        }
        #endregion
        #region Properties
        public string Text { get; set; }
        #endregion
    }
}
