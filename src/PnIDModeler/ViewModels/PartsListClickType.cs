namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// type of command buttons user may click on the parts list UI
    /// </summary>
    public enum PartsListClickType
    {
        /// <summary>
        /// One value per host part operation: place, map, clear mapping, ignore.
        /// </summary>
        PlacePart,
        MapToExisting,
        ClearMapping,
        IgnorePart
    }
}
