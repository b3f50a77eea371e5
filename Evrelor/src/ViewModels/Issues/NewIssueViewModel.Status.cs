using Evrelor.Models;

namespace Evrelor.ViewModels.Issues
{
    public partial class NewIssueViewModel
    {
        /// <summary>
        /// An item of a status picker (issues, quotes and invoices, expenses, absences, Cerfa
        /// choices): its id and translated name, and whether it is ticked in a multiple choice.
        /// </summary>
        public class Status : BaseModel
        {
            public int Id { get; set; }

            public string Name { get; set; }

            public string Detail { get; set; }

            private bool selected;
            public bool Selected
            {
                get => selected;
                set => SetProperty(ref selected, value);
            }

            public Status(int id, string name, string detail = "", bool selected = false)
            {
                Id = id;
                Name = name;
                Detail = detail;
                Selected = selected;
            }
        }
    }
}
