/*
 * Delegate signatures for filter popup change and close events, carrying only the sender.
 */
namespace NorbeTo
{
    #region delegates
    public delegate void FilterPopupChangedEventHandler(object sender);
    public delegate void FilterPopupClosedEventHandler(object sender);
    #endregion
}
