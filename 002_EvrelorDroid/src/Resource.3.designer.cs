#pragma warning disable 1591

namespace Evrelor.Droid {
	
	
	// Ids of the resources in Resources/ that the head's code uses, in aapt's numbering
	// (package 0x7f, a type byte, then the entry in name order).
	public partial class Resource {
		
		public partial class Drawable {
			
			public const int roundlogo = 2131230721;
			
			private Drawable() {
			}
		}
		
		public partial class Layout {
			
			public const int Tabbar = 2131427328;
			
			public const int Toolbar = 2131427329;
			
			private Layout() {
			}
		}
		
		public partial class Mipmap {
			
			public const int ic_launcher = 2131492864;
			
			private Mipmap() {
			}
		}
	}
}
#pragma warning restore 1591
