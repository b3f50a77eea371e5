using System.Windows.Input;

namespace Evrelor.Models
{
    /// <summary>
    /// One row of a group's intervention list, as the server's get-intervention-group gives it:
    /// the number, "yes"/"no" for done, the done date and the command that opens its PDF report.
    /// </summary>
    public class InterventionInGroup
    {
        public int Code { get; set; }

        public string IsDone { get; set; }

        public string Date { get; set; }

        public ICommand ViewPdfCommand { get; set; }
    }
}
