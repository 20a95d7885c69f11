#pragma warning disable 1591

namespace Com.Ixnotec.SmartDialog.Student {
	
	
	public partial class Resource {
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			static Xml() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
			
			// aapt resource value: 0x7f130000
			public const int file_provider_paths = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int image_share_filepaths = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int microsoft_maui_essentials_fileprovider_file_paths = 2131951618;
		}
	}
}
#pragma warning restore 1591
