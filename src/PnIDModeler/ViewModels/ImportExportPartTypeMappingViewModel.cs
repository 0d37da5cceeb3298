namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// Data context of the part-type mapping dialog.
    /// </summary>
    public class ImportExportPartTypeMappingViewModel
    {
        /// <summary>
        /// The mapping that ships beside the add-in and is loaded at start.
        /// </summary>
        public static string DefaultPartTypeMappingFilePath
        {
            get { return Utils.GetPluginPath("PartTypeMapping.xml"); }
        }
    }
}
