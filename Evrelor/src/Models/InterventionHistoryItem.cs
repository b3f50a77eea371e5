namespace Evrelor.Models
{
    /// <summary>
    /// One row of an intervention's history: its number, whether it is done, its day and comment.
    /// </summary>
    public class InterventionHistoryItem
    {
        public int Code { get; }

        public string IsDone { get; }

        public string Date { get; }

        public string Comment { get; }

        public InterventionHistoryItem(Intervention intervention)
        {
            var done = intervention.IsDone == (int)TodoItemStatus.Done;
            Code = intervention.Code;
            IsDone = intervention.IsDoneText;
            Date = done ? intervention.DoneDates : intervention.PlanningDates;
            Comment = done ? intervention.DoneComment : intervention.PlanningComment;
        }
    }
}
