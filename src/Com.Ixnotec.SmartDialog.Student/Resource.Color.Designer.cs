#pragma warning disable 1591

namespace Com.Ixnotec.SmartDialog.Student {
	
	
	/// <summary>Wrapper class for the static field that holds the resource identifiers.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute( "Xamarin.Android.Build.Tasks", "13.1.99.94")]
	public partial class Resource {
		
		public partial class Color {
			static Color() {
				 Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
	}
	
}
#pragma warning restore 1591
