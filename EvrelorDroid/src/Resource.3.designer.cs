#pragma warning disable 1591

namespace Evrelor.Droid {
	
	
	// Ids of the resources in Resources/ that the head's code uses, in aapt's numbering
	// (package 0x7f, a type byte, then the entry); the ids the code had keep their values.
	public partial class Resource {
		
		public partial class Array {
			
			public const int hosts_allowlist_sample = 2130903040;
			
			private Array() {
			}
		}
		
		public partial class Drawable {
			
			public const int roundlogo = 2131230721;
			
			private Drawable() {
			}
		}
		
		public partial class Id {
			
			public const int IDaddress = 2131296256;
			
			public const int IDdate = 2131296257;
			
			public const int IDname = 2131296258;
			
			public const int IDone = 2131296259;
			
			public const int IDpriority = 2131296260;
			
			public const int IDtitle = 2131296261;
			
			public const int Widget_Item = 2131296262;
			
			public const int empty_view = 2131296263;
			
			public const int widget_list = 2131296264;
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			public const int Tabbar = 2131427328;
			
			public const int Toolbar = 2131427329;
			
			public const int listitem = 2131427330;
			
			public const int widget_view = 2131427331;
			
			private Layout() {
			}
		}
		
		public partial class Mipmap {
			
			public const int checkbox_blank_circle = 2131492865;
			
			public const int checkbox_blank_circle_lock = 2131492866;
			
			public const int checkbox_marked_circle = 2131492867;
			
			public const int checkbox_marked_circle_lock = 2131492868;
			
			public const int cog = 2131492869;
			
			public const int cog_lock = 2131492870;
			
			public const int ic_launcher = 2131492864;
			
			private Mipmap() {
			}
		}
	}
}
#pragma warning restore 1591
