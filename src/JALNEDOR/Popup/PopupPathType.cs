namespace JALNEDOR.Popup
{
    /// <summary>
    /// Where a popup's prefab is loaded from.
    /// </summary>
    public enum PopupPathType
    {
        RESOURCES,
        ASSETS_BUNDLE
    }
}
