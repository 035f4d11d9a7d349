#pragma warning disable 1591

namespace Garlarel.Mobile.Droid {
	
	
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		public partial class Xml {
			
			// aapt resource value: 0x7f0f0000
			public const int com_android_billingclient_phenotype = 2131886080;
			
			// aapt resource value: 0x7f0f0001
			public const int image_share_filepaths = 2131886081;
			
			// aapt resource value: 0x7f0f0002
			public const int xamarin_essentials_fileprovider_file_paths = 2131886082;
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
