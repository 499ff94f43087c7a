#pragma warning disable 1591

namespace obrovio {
	
	
	public partial class Resource {
		
		public partial class String {
			
			// aapt resource value: 0x7f050001
			public static int ApplicationName = 2130968577;
			
			// aapt resource value: 0x7f050000
			public static int Hello = 2130968576;
		}
	}
}
#pragma warning restore 1591
