#pragma warning disable 1591

namespace wifitest {
	
	
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			obrovio.Resource.String.ApplicationName = global::wifitest.Resource.String.ApplicationName;
			obrovio.Resource.String.Hello = global::wifitest.Resource.String.Hello;
		}
		
		public class Attribute {
			
			static Attribute() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 0x7f020000
			public const int Icon = 2130837504;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 0x7f040000
			public const int button1 = 2131034112;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 0x7f030000
			public const int Main = 2130903040;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class String {
			
			// aapt resource value: 0x7f050001
			public const int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f050000
			public const int Hello = 2130968576;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
