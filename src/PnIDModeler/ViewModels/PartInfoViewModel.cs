using System;
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.ProcessPower.P360.Data;

namespace PnIDModeler.ViewModels
{
    /// <summary>
    /// One row of the parts list: a part, or a pipe line shown as a branch row. Tag, type and
    /// class come from the row's properties; the mapping state comes from the host on every read.
    /// </summary>
    public class PartInfoViewModel : INotifyPropertyChanged
    {
        public PartInfoViewModel(PnIdEntity partRow, int index = 0)
        {
            PartRow = partRow;
            Index = index;
            RowType = GetRowType(partRow);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public PnIdEntity PartRow { get; private set; }

        /// <summary>
        /// Which occurrence of the part in its list this row is; the host acts on that entry.
        /// </summary>
        public int Index { get; private set; }

        public PartRowType RowType { get; private set; }

        /// <summary>
        /// Set for a row that opens a branch of the line group instead of standing for a part.
        /// </summary>
        public bool IsBranch { get; set; }

        /// <summary>
        /// Set for a start or end row that belongs to another line group.
        /// </summary>
        public bool IsDiffLineGroup { get; set; }

        public string PartId
        {
            get { return PartRow.Id; }
        }

        public string PartTag
        {
            get { return GetProperty(PartRow, "Tag"); }
        }

        public string ClassName
        {
            get { return GetProperty(PartRow, "PnPClassName"); }
        }

        /// <summary>
        /// The row's type text, or its class name when it has none.
        /// </summary>
        public string PartType
        {
            get
            {
                string type = GetProperty(PartRow, "Type");
                return string.IsNullOrEmpty(type) ? ClassName : type;
            }
        }

        public PartStatus MappingStatus
        {
            get { return ClientApp.HostApp == null ? PartStatus.None : ClientApp.HostApp.GetPartStatus(this); }
        }

        public List<PnIdRevitPropertyMapping> MappingStatusElaboration
        {
            get { return ClientApp.HostApp == null ? null : ClientApp.HostApp.GetPartMatchStatus(this); }
        }

        /// <summary>
        /// Whether the host finds the placed part connected at both ends.
        /// </summary>
        public bool IsConnected
        {
            get { return ClientApp.HostApp == null || ClientApp.HostApp.IsPartConnected(this); }
        }

        /// <summary>
        /// Names of the extra parts the host placed with a pipe, one a line; empty when none.
        /// </summary>
        public string ExtraPartsInfo
        {
            get
            {
                List<string> names;
                if (ClientApp.HostApp != null && ClientApp.HostApp.DoesPipePartContainAdditionalParts(this, Index, out names) && names != null)
                    return string.Join(Environment.NewLine, names);
                return string.Empty;
            }
        }

        public void InvalidateView()
        {
            RaisePropertyChanged("MappingStatus");
            RaisePropertyChanged("MappingStatusElaboration");
            RaisePropertyChanged("ExtraPartsInfo");
            RaisePropertyChanged("IsConnected");
        }

        private static string GetProperty(PnIdEntity row, string name)
        {
            object value;
            if (row.Properties != null && row.Properties.TryGetValue(name, out value) && value != null)
                return value.ToString();
            return string.Empty;
        }

        /// <summary>
        /// Lines and line segments are pipe lines, reducers and equipment go by class and table,
        /// and every other part is an inline asset.
        /// </summary>
        private static PartRowType GetRowType(PnIdEntity row)
        {
            string className = GetProperty(row, "PnPClassName");
            string table = GetProperty(row, "PnPTable");
            if (row is PnIdLine || className.IndexOf("LineSegment", StringComparison.OrdinalIgnoreCase) >= 0)
                return PartRowType.PipeLines;
            if (className.IndexOf("Reducer", StringComparison.OrdinalIgnoreCase) >= 0)
                return PartRowType.Reducer;
            if (string.Compare(table, "Equipment", true) == 0)
                return PartRowType.MechanicalEquipment;
            return PartRowType.InlineAssets;
        }
    }
}
