#pragma warning disable 1591

namespace Evrelor.Droid {
	
	
	public partial class Resource {
		
		public partial class Styleable {
			
			private Styleable() {
			}
		}
		
		public partial class Xml {
			
			public const int appwidgetprovider = 2131886080;
			
			public const int automotive_app_desc = 2131886081;
			
			public const int file_paths = 2131886082;
			
			public const int file_provider_paths = 2131886083;
			
			public const int image_share_filepaths = 2131886084;
			
			public const int standalone_badge = 2131886085;
			
			public const int standalone_badge_gravity_bottom_end = 2131886086;
			
			public const int standalone_badge_gravity_bottom_start = 2131886087;
			
			public const int standalone_badge_gravity_top_start = 2131886088;
			
			public const int standalone_badge_offset = 2131886089;
			
			public const int xamarin_essentials_fileprovider_file_paths = 2131886090;
			
			static Xml() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Xml() {
			}
		}
	}
}
#pragma warning restore 1591
