/*
 * Side-menu data: ParentMenuItem groups HomeMenuItem entries under a title and icon. Each entry
 * carries its MenuItemType id, display text, badge, visibility flags, sort order and a
 * platform-dependent offset.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Evrelor.Models
{
    public class ParentMenuItem : BaseModel
    {
        public string Title { get; set; }

        public string Icon { get; set; }
        public List<HomeMenuItem> ChildMenuItems;

    }
    public class HomeMenuItem : BaseModel
    {
        public MenuItemType Id { get; set; }

        public string Title { get; set; }

        public string Icon { get; set; }

        public string Message { get; set; }

        public string Badge { get; set; }

        public bool Hide { get; set; }

        public bool IsLabo { get; set; }

        public double TranslateX
        {
            // 16 on iOS and 18 on every other platform.
            get => Device.RuntimePlatform == "iOS" ? 16 : 18;
        }

        public Thickness MarginTop
        {
            get => Device.RuntimePlatform == "iOS" ? new Thickness() { Top = 0 } : new Thickness() { Top = 0 };
        }

        public int Order { get; set; }
    }
}
