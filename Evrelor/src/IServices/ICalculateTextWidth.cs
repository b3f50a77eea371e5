namespace Evrelor.IServices
{
    /// <summary>
    /// Platform service: the width the text takes on screen at the entry's font size.
    /// </summary>
    public interface ICalculateTextWidth
    {
        double calculateWidth(string text);
    }
}
