/*
 * Dialog that loads a part-type mapping from an XML file into ClientApp.ClassMapping or writes the
 * current mapping to one. The path is typed in or picked with the browse button, and TextChanged
 * turns it red while IsTextValid rejects it. Import parses the file with FromXmlFile; on success
 * it replaces ClientApp.ClassMapping and closes the dialog. Export writes the static
 * PartTypeMappingInstance, falling back to ClientApp.ClassMapping when that is unset. Because
 * PartTypeMappingInstance is static, its value carries over from one dialog instance to the next.
 */
using PnIDModeler.Models;
using PnIDModeler.ViewModels;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using MessageBox = System.Windows.Forms.MessageBox;

namespace PnIDModeler
{
    public partial class ImportExportPartTypeMappingDialog
    {
        #region  Fields
        /// <summary>
        /// Null until an import or export runs; after that it holds the mapping that a later export
        /// writes out.
        /// </summary>
        public static PnIDRevitClassMapping PartTypeMappingInstance;
        /// <summary>
        /// The text box's original foreground, captured so the red invalid-path color can be
        /// undone.
        /// </summary>
        private Brush m_defaultBlkColor;
        #endregion Fields

        #region Constructors
        public ImportExportPartTypeMappingDialog()
        {
            this.InitializeComponent();
            this.DataContext = new ImportExportPartTypeMappingViewModel();
            // This must come after InitializeComponent, which creates the text box.
            m_defaultBlkColor = mappingFilePathTextbox.Foreground;
        }
        #endregion Constructors

        #region Events
        /// <summary>
        /// Browse mapping file event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void browse_Path_Btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.Multiselect = false;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                // The picker opens in the folder that holds the view model's default mapping file.
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(ImportExportPartTypeMappingViewModel.DefaultPartTypeMappingFilePath);
                openFileDialog.RestoreDirectory = true;
                if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string strFilePath = openFileDialog.FileName;
                    if (string.IsNullOrEmpty(strFilePath))
                        return;
                    mappingFilePathTextbox.Text = strFilePath;
                }
            }
        }

        private void import_Mapping_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string strFilePath = this.mappingFilePathTextbox.Text;
            if (!IsTextValid(strFilePath))
            {
                MessageBox.Show("Please enter a valid mapping file.");
                return;
            }

            try
            {
                PnIDRevitClassMapping mapping = PnIDRevitClassMapping.FromXmlFile(strFilePath);
                // A null from the parser is treated as a bad format, so ClientApp.ClassMapping
                // stays as it was.
                if (mapping == null)
                {
                    MessageBox.Show("The format of the imported file is incorrect. Please fix and reimport.", "Error!");
                    mapping = ClientApp.ClassMapping;
                }
                else
                {
                    MessageBox.Show("Import Mapping Succeeded!", "Success!");
                    ClientApp.ClassMapping = mapping;
                    this.Close();
                }
                // Both branches leave the static holding the active mapping, either the new one or
                // the unchanged current one.
                PartTypeMappingInstance = mapping;
            }
            catch
            {
                // A parse exception leaves both ClientApp.ClassMapping and PartTypeMappingInstance
                // unchanged.
                MessageBox.Show("The format of the imported file is incorrect. Please fix and reimport.", "Error!");
            }
        }

        private void export_Mapping_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            string strFilePath = this.mappingFilePathTextbox.Text;
            // IsTextValid checks File.Exists, so export only proceeds when the path already names
            // an existing .xml file; otherwise it returns without a message.
            if (!IsTextValid(strFilePath))
                return;

            try
            {
                // When no import has happened yet, the mapping currently in use is exported.
                if (PartTypeMappingInstance == null)
                {
                    PartTypeMappingInstance = ClientApp.ClassMapping;
                }
                    
                PartTypeMappingInstance.ToXmlFile(strFilePath);
                MessageBox.Show(string.Format("Mapping file exported to {0}.", strFilePath), "Success!");
                this.Close();
            }
            catch
            {
                MessageBox.Show("Unable to export mapping file." , "Error!");
            }
        }

        /// <summary>
        /// Shows the path in red while it is not a valid mapping file.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mappingFilePathTextbox_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (!IsTextValid(this.mappingFilePathTextbox.Text))
            {
                this.mappingFilePathTextbox.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 0, 0));
            }
            else
            {
                this.mappingFilePathTextbox.Foreground = m_defaultBlkColor;
            }
        }

        #endregion Events
        /// <summary>
        /// A path is accepted only if it is non-empty, names an existing file and ends in ".xml" in
        /// any case: "map.XML" passes, "map.txt" fails.
        /// </summary>
        private bool IsTextValid(string strFileName)
        {
            if (string.IsNullOrEmpty(strFileName) || !System.IO.File.Exists(strFileName))
                return false;
            if (string.Compare(System.IO.Path.GetExtension(strFileName), ".xml", true) != 0)
                return false;
            return true;
        }
    }
}
