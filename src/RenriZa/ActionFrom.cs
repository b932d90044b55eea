namespace RenriZa
{
    /// <summary>
    /// Which front end started the action. It decides which script closes or refreshes the popup.
    /// </summary>
    public enum ActionFrom
    {
        // ReSharper disable once InconsistentNaming
        Cms,
        Iphone
    }
}
