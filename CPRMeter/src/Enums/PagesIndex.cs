namespace CPRMeter.Enums
{
    /// <summary>
    /// Tab indexes of the main page, stored in the PageIndex preference.
    /// </summary>
    public enum PagesIndex
    {
        HomePage = 0,
        Sessions = 1,
        Help = 2
    }
}
