namespace Evrelor.Droid.auto
{
    /// <summary>
    /// The buttons of the intervention's pane on the car's screen.
    /// </summary>
    public enum ActionType
    {
        /// <summary>Navigate: the car's maps to the intervention's address.</summary>
        OpenMap,

        /// <summary>Dial: the customer's mobile phone.</summary>
        OpenCall
    }
}
