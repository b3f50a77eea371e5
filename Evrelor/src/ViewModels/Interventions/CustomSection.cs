using Evrelor.Models;

namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// A chip of the intervention form's section bar: its title, whether it is the chosen one
    /// (IsSelected 1) and the x:Name of the section it opens (ViewId).
    /// </summary>
    public class CustomSection : BaseModel
    {
        public string TitleSection { get; set; }

        public string ViewId { get; set; }

        private int isSelected;
        public int IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public CustomSection(string titleSection, string viewId)
        {
            TitleSection = titleSection;
            ViewId = viewId;
        }
    }
}
