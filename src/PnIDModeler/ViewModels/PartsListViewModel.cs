/*
 * Backs the parts list panel, which shows the rows of one selected line or branch: a start part,
 * the inline parts and an end part. The selection state is not held here. It is read from and
 * written to the shared PnIdModelerContext, so StartPart, EndPart and PartsList are looked up
 * again from SelectedBranchID on every read. Each row command receives a part id as text and
 * resolves it by checking the start part, then the end part, then the inline rows. The first match
 * goes to ClientApp.HostApp or to the JavaScript viewer bridge. Navigation methods raise
 * PropertyChanged with their own names, which ViewerPanelViewModel listens for to switch panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PnIDModeler.Models;
using Autodesk.ProcessPower.P360.Data;
using Point = System.Windows.Point;

namespace PnIDModeler.ViewModels
{
    public class PartsListViewModel : ModelingViewModel
    {
        /// <summary>
        /// Decides how PlacePart behaves during a journal replay. A value other than PlacePart
        /// sends the next click to ClearMap, IgnorePart or MapPart once and is then reset to
        /// PlacePart. Outside a replay PlacePart only resets it.
        /// </summary>
        public PartsListClickType ClickType;

        private ICommand _PlacePartCommand;
        private ICommand _MapPartCommand;
        private ICommand _ClearMapCommand;
        private ICommand _IgnorePartCommand;
        private ICommand _ZoomToPartCommand;
        private ICommand _BranchListCommand;

        /// <summary>
        /// Bridge to the viewer's JavaScript side. ViewerPanelViewModel assigns it after
        /// construction, and ZoomAndSelectPart and ShowDrawing call through it.
        /// </summary>
        private JavaScriptInteractionObj _JavaScriptInteractionObj;

        #region " Properties "
    
        #region " Commands "

        public ICommand PlacePartCommand
        {
            get { return _PlacePartCommand; }
            set { _PlacePartCommand = value; }
        }

        public ICommand MapPartCommand
        {
            get { return _MapPartCommand; }
            set { _MapPartCommand = value; }
        }
        public ICommand ClearMapCommand
        {
            get { return _ClearMapCommand; }
            set { _ClearMapCommand = value; }
        }

        public ICommand IgnorePartCommand
        {
            get { return _IgnorePartCommand; }
            set { _IgnorePartCommand = value; }
        }
       

        public ICommand ZoomToPartCommand
        {
            get { return _ZoomToPartCommand; }
            set { _ZoomToPartCommand = value; }
        }

        public ICommand BranchListCommand
        {
            get { return _BranchListCommand; }
            set { _BranchListCommand = value; }
        }
        #endregion

        public JavaScriptInteractionObj JavaScriptInteractor
        {
            get { return _JavaScriptInteractionObj; }
            set { _JavaScriptInteractionObj = value; }
        }

        #region " Data "
        /// <summary>
        /// Stored in the shared context, so every view model reading the context sees the same
        /// line. With no context the getter yields null and the setter does nothing, raising no
        /// notification.
        /// </summary>
        public LineInfoViewModel SelectedLine
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;
                else
                return context.SelectedLineInfo;

            }
            set
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;

                context.SelectedLineInfo = value;
                RaisePropertyChanged("SelectedLine");
            }
        }

        /// <summary>
        /// Key of the branch whose rows are shown; null means no branch is chosen. The setter
        /// raises no change notification, so ShowBranchList raises the dependent StartPart, EndPart
        /// and PartsList notifications itself.
        /// </summary>
        public PnIDKey SelectedBranchID
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;
                else
                    return context.SelectedBranchID;

            }
            set
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;

                context.SelectedBranchID = value;
    
            }
        }

        public PartInfoViewModel SelectedPart
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;

                return context.SelectedPart;
            }
            set
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return;

                context.SelectedPart = value;
                RaisePropertyChanged("SelectedPart");
            }
        }

        /// <summary>
        /// Looked up from the context on each read for the current SelectedBranchID, so it follows
        /// the branch key at once. Null when there is no context or the context has no start part.
        /// </summary>
        public PartInfoViewModel StartPart
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;

                return context.getStartPart(SelectedBranchID);
            }
        }

        /// <summary>
        /// Same lookup as StartPart, for the row at the other end of the branch.
        /// </summary>
        public PartInfoViewModel EndPart
        {
            get
            {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;

                return context.getEndPart(SelectedBranchID); 
            }
        }
        /// <summary>
        /// Returns the context's inline rows for the current branch. If that lookup yields null,
        /// the part list cache is built and the list for a null key is returned instead. If
        /// building the cache throws AggregateException, an empty collection is returned and the
        /// exception does not reach the caller.
        /// </summary>
        public ObservableCollection<PartInfoViewModel> PartsList
        {
            get {
                var context = PnIdModelerContext.getPnIdModelerContext();
                if (context == null)
                    return null;

                ObservableCollection<PartInfoViewModel> obs = context.getInlinePartList(SelectedBranchID);
                if (obs != null)
                    return obs;

                try {
                    context.createPartListCache();
                    return context.getInlinePartList(null);
                }
                catch (AggregateException ) {
                    return new ObservableCollection<PartInfoViewModel>();
                }
            }
        }

        /// <summary>
        /// Builds a new collection on each read, in display order: start part if present, every
        /// inline row, then end part. For example, a branch with both ends and three inline rows
        /// gives five exporter items.
        /// </summary>
        public ObservableCollection<PartInfoViewModelExporter> PartsListExporter
        {
            get
            {
                //Below code reads the rows for the selected line to display in the parts list
                ObservableCollection<PartInfoViewModelExporter> lst = new ObservableCollection<PartInfoViewModelExporter>();
                if (StartPart != null)
                {
                    lst.Add(new PartInfoViewModelExporter(StartPart));
                }
                foreach (PartInfoViewModel piVM in PartsList)
                {
                    lst.Add(new PartInfoViewModelExporter(piVM));
                }
                if (EndPart != null)
                {
                    lst.Add(new PartInfoViewModelExporter(EndPart));
                }
                return lst;
            }
        }
        #endregion

        #endregion

        #region " Methodes "

        public override void MoveToNextScreen(object obj)
        {
                    
        }

        /// <summary>
        /// Clearing SelectedBranchID makes the next StartPart, EndPart and PartsList reads use a
        /// null key. The notification is named after the method so that listeners can treat it as a
        /// navigation event.
        /// </summary>
        public override void MoveToHomeScreen(object obj)
        {
            //back from branch list, so set the branch list empty
            SelectedBranchID = null;
            RaisePropertyChanged("MoveToHomeScreen");
        }

        /// <summary>
        /// ViewerPanelViewModel listens for this notification name and switches back to its first
        /// panel, the line selection.
        /// </summary>
        public override void MoveToLinesScreen(object obj)
        {
            //back from branch list
            SelectedBranchID = null;
            RaisePropertyChanged("MoveToLinesScreen");
        }
        
        /// <summary>
        /// Refreshes every row currently shown (both ends and the inline rows), then re-raises the
        /// progress value. Reading PartsList here may build the part list cache if the branch
        /// lookup returns null.
        /// </summary>
        public override void InvalidateView()
        {
            if (StartPart != null)
                StartPart.InvalidateView();

            if (EndPart != null)
                EndPart.InvalidateView();

            foreach (PartInfoViewModel partInfoVM in PartsList)
                partInfoVM.InvalidateView();
            RaisePropertyChanged("LineProgressByAngle");
        }
        #endregion

        /// <summary>
        /// Each command forwards its parameter, a part id, to a private handler below. ClickType
        /// starts as PlacePart, so the first replayed click places a part.
        /// </summary>
        public PartsListViewModel()
        {
            PlacePartCommand = new RelayCommand(PlacePart);
            MapPartCommand = new RelayCommand(MapPart);
            ClearMapCommand = new RelayCommand(ClearMap);
            IgnorePartCommand = new RelayCommand(IgnorePart);
            ZoomToPartCommand = new RelayCommand(ZoomToPart);
            BranchListCommand = new RelayCommand(ShowBranchList);
            ClickType = PartsListClickType.PlacePart;
        }

        /// <summary>
        /// Handler for a row click. During a journal replay, a pending ClickType other than
        /// PlacePart sends the id to ClearMap, IgnorePart or MapPart and stops; otherwise the part
        /// is placed. A start or end row that is a pipe line opens its branch list instead of being
        /// placed. Start and end parts are placed with index 0, inline rows with their own Index.
        /// </summary>
        private void PlacePart(object obj)
        {
            // The switch has no default, so a replayed click with ClickType PlacePart falls
            // through to the placement below.
            if (Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying()) {
                switch (ClickType) {
                    case PartsListClickType.ClearMapping:
                        ClickType = PartsListClickType.PlacePart;                                
                        ClearMap(obj);
                        return;
                    case PartsListClickType.IgnorePart:
                        ClickType = PartsListClickType.PlacePart;
                        IgnorePart(obj);
                        return;
                    case PartsListClickType.MapToExisting:
                        ClickType = PartsListClickType.PlacePart;
                        MapPart(obj);
                        return;
                }                
            }
            else {
                if(ClickType != PartsListClickType.PlacePart) {
                    ClickType = PartsListClickType.PlacePart;
                }                
            }
            if (obj != null)
            {
                string sObjId = obj.ToString();
                if ((null != StartPart) && (sObjId.CompareTo(StartPart.PartId.ToString()) == 0))
                {
                    // determine what type of part it is
                    // because we need to display a branch list if its a pipe line
                    if (StartPart.RowType == PartRowType.PipeLines)
                    {
                        ShowBranchList(StartPart);
                    }
                    else
                    {
                        PlacePartFromRow(StartPart, 0);
                    }
                }
                else if ((null != EndPart) && (sObjId.CompareTo(EndPart.PartId.ToString()) == 0))
                {

                    // determine what type of part it is
                    // because we need to display a branch list if its a pipe line
                    if (EndPart.RowType == PartRowType.PipeLines)
                    {
                        ShowBranchList(EndPart);
                    }
                    else
                    {
                        PlacePartFromRow(EndPart, 0);
                    }
                }
                else
                {
                    foreach (PartInfoViewModel o in PartsList)
                    {
                        if (sObjId.CompareTo(o.PartId.ToString()) == 0)
                        {
                            PlacePartFromRow(o, o.Index);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared last step of placing: it can first switch the viewer to the part's drawing. A row
        /// whose MappingStatus is None then goes to HostApp.IgnorePart with false; any other row
        /// goes to HostApp.PlacePart with its index.
        /// </summary>
        private void PlacePartFromRow(PartInfoViewModel partInfoVM, int iIndex = 0, bool bUpdateViewer = true)
        {
            if (bUpdateViewer)
                ShowDrawing(partInfoVM);
            if(partInfoVM.MappingStatus == PartStatus.None)
            {
                ClientApp.HostApp.IgnorePart(partInfoVM, false);
            }
            else
                ClientApp.HostApp.PlacePart(partInfoVM, iIndex);
        }

        public void PlacePartFromHandle(string dwgHandle ) {
            // The start part, the inline rows and the end part are tried in list order; rows
            // without a handle can't match.
            var rows = new List<PartInfoViewModel>();
            if (StartPart != null)
                rows.Add(StartPart);
            rows.AddRange(PartsList);
            if (EndPart != null)
                rows.Add(EndPart);
            foreach (PartInfoViewModel piVM in rows)
            {
                // The handle check comes first, so PlacePartFromHandleAndRow only runs for rows
                // that have a first entity link. The first matching row wins and later rows are
                // not checked.
                if (getPartHandler(piVM) != null && PlacePartFromHandleAndRow(dwgHandle, piVM))
                    return;
            }
        }

        /// <summary>
        /// Compares the handle with the first entity link of a PnIdLine or PnIdPart row. On a match
        /// it places the row without switching the viewer drawing and returns true.
        /// </summary>
        private bool PlacePartFromHandleAndRow(string dwgHandle, PartInfoViewModel piVM)
        {
            Row rr = piVM.PartRow;
            EntityLink el = null;
            if (rr.GetType() == typeof(PnIdLine))
            {
                el = (rr as PnIdLine).EntityLinks.ElementAt(0);
            }
            else if (rr.GetType() == typeof(PnIdPart))
            {
                el = (rr as PnIdPart).EntityLinks.ElementAt(0);
            }

            if (dwgHandle.CompareTo(el.Handle) ==0)
            {
                PlacePartFromRow(piVM, piVM.Index, bUpdateViewer:false);              
                return true;
            }
            return false;
            
        }

        /// <summary>
        /// Outside a replay, raises Click on the MapToExisting button and then on the selected
        /// button of ESW_PartsList; during a replay those clicks are skipped. The id is then
        /// matched against the start, end and inline rows, and the first match goes to
        /// HostApp.MapPart.
        /// </summary>
        private void MapPart(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying()) {
                ESW_PartsList.ThisControl.Button_MapToExisting.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));                
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }           
            
            if (obj != null)
            {
                if ((null != StartPart) && (obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0))
                {
                   ClientApp.HostApp.MapPart(StartPart);
                }
                else if ((null != EndPart) && (obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0))
                {
                    ClientApp.HostApp.MapPart(EndPart);
                }
                else
                {
                    foreach (PartInfoViewModel o in PartsList)
                    {
                        if (obj.ToString().CompareTo(o.PartId.ToString()) == 0)
                        {
                            ClientApp.HostApp.MapPart(o);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as MapPart, using the ClearMapping button and HostApp.ClearMap.
        /// </summary>
        private void ClearMap(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying()) {
                ESW_PartsList.ThisControl.Button_ClearMapping.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }           
            if (obj != null)
            {
                if ((null != StartPart) && (obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0))
                {
                    ClientApp.HostApp.ClearMap(StartPart);
                }
                else if ((null != EndPart) && (obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0))
                {
                    ClientApp.HostApp.ClearMap(EndPart);
                }
                else
                {
                    foreach (PartInfoViewModel o in PartsList)
                    {
                        if (obj.ToString().CompareTo(o.PartId.ToString()) == 0)
                        {
                            ClientApp.HostApp.ClearMap(o);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as MapPart, using the IgnorePart button. HostApp.IgnorePart is called with
        /// true here, whereas PlacePartFromRow passes false for unmapped rows.
        /// </summary>
        private void IgnorePart(object obj)
        {
            if (!Autodesk.Revit.UI.BrowserUtility.IsJournalReplaying()) {
                ESW_PartsList.ThisControl.Button_IgnorePart.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                ESW_PartsList.SelectedButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
            }            
            if (obj != null)
            {
                if ((null != StartPart) && (obj.ToString().CompareTo(StartPart.PartId.ToString()) == 0))
                {
                    ClientApp.HostApp.IgnorePart(StartPart, true);
                }
                else if ((null != EndPart) && (obj.ToString().CompareTo(EndPart.PartId.ToString()) == 0))
                {
                    ClientApp.HostApp.IgnorePart(EndPart, true);
                }
                else
                {
                    foreach (PartInfoViewModel o in PartsList)
                    {
                        if (obj.ToString().CompareTo(o.PartId.ToString()) == 0)
                        {
                            ClientApp.HostApp.IgnorePart(o, true);
                            break;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Resolves the id the same way as the other commands and has ZoomAndSelectPart select the
        /// part in the viewer. An unmatched id does nothing.
        /// </summary>
        private void ZoomToPart(object obj)
        {
            if (obj != null)
            {
                string sObjId = obj.ToString();
                if ((null != StartPart) && (sObjId.CompareTo(StartPart.PartId.ToString()) == 0))
                {
                    ZoomAndSelectPart(StartPart, true);
                }
                else if ((null != EndPart) && (sObjId.CompareTo(EndPart.PartId.ToString()) == 0))
                {
                    ZoomAndSelectPart(EndPart, true);
                }
                else
                {
                    foreach (PartInfoViewModel o in PartsList)
                    {
                        if (sObjId.CompareTo(o.PartId.ToString()) == 0)
                        {
                            ZoomAndSelectPart(o,true);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Switches the list to the branch that contains the given part. If that branch lies on a
        /// different line than SelectedLine, the line list for the project and the branch's drawing
        /// is fetched and the matching line becomes current. If no line matches, SelectedLine stays
        /// as it was. The closing notifications make bound views re-read the start, end and inline
        /// rows for the new branch key.
        /// </summary>
        private void ShowBranchList(object obj)
        {
            
            PartInfoViewModel partVM = (PartInfoViewModel)obj;
            if (partVM == null)
                return;
            var context = PnIdModelerContext.getPnIdModelerContext();
            if (context == null)
                return;

            SelectedBranchID = context.getBranchKeyByPartInfo(partVM);
            //load the line group that connect with this selected part
            if(SelectedBranchID.LineId != SelectedLine.LineId) {
                PnIDKey k = new PnIDKey(SelectedProject.Id, SelectedBranchID.DrawingId, null, null);
                var lst = context.getLineInfoList(k);
                // A null list returns before any of the notifications below are raised.
                if (lst == null)
                    return;
                foreach (var lineInfo in lst) {
                    if (lineInfo.LineId == SelectedBranchID.LineId) {
                        SelectedLine = lineInfo;
                        break;
                    }
                }
            }            
            RaisePropertyChanged("StartPart");
            RaisePropertyChanged("EndPart");
            RaisePropertyChanged("PartsList");
            RaisePropertyChanged("LineProgressByAngle");
            RaisePropertyChanged("LineTag");
        }

        /// <summary>
        /// Returns the handle of the first entity link when the row is exactly a PnIdLine or
        /// PnIdPart; the GetType comparison does not match derived types. Returns null for other
        /// row types and for rows without links, and callers use null to skip a row.
        /// </summary>
        public static String getPartHandler(PartInfoViewModel piVM)
        {
            Row rr = piVM.PartRow;
            EntityLink el = null;
            if (rr.GetType() == typeof(PnIdLine))
            {
                PnIdLine pl = rr as PnIdLine;
                if (pl == null || pl.EntityLinks == null || pl.EntityLinks.Count < 1)
                    return null;
                el = pl.EntityLinks.ElementAt(0);
            }
            else if (rr.GetType() == typeof(PnIdPart))
            {
                PnIdPart pp = rr as PnIdPart;
                if (pp == null || pp.EntityLinks == null || pp.EntityLinks.Count < 1)
                    return null;
                el = pp.EntityLinks.ElementAt(0);
            }
            if (el != null)
                return el.Handle;
            return null;
        }

        /// <summary>
        /// Builds a JSON-style array of quoted handles for the inline rows not marked
        /// IsDiffLineGroup, skipping rows without a handle. For handles A1 and B2 the loop yields
        /// "A1","B2", with the trailing comma then trimmed, and wraps it as ["A1","B2"]. With no
        /// handles the result stays empty and gets no brackets.
        /// </summary>
        public String getLineGroupHandlers()
        {
            string result = "";
            List<PartInfoViewModel> list = new List<PartInfoViewModel>();            
            list.AddRange(PartsList.Where(p =>!p.IsDiffLineGroup));

            foreach (PartInfoViewModel p in list)
            {
                string handle = PartsListViewModel.getPartHandler(p);
                if (handle == null) continue;
                result += "\"" + handle + "\",";
            }
            result = result.TrimEnd(',');
            if (!String.IsNullOrEmpty(result))
            {
                result = "[" + result + "]";
            }
            return result;
        }

        /// <summary>
        /// Only the selection call is made. When select is false, or the part has no handle,
        /// nothing is sent to the viewer.
        /// </summary>
        private void ZoomAndSelectPart(PartInfoViewModel piVM, bool select)
        {
            String id = PartsListViewModel.getPartHandler(piVM);
            if (id == null) return;
            if (select)
            {
                JavaScriptInteractor.selectNode(id);
            }
        }

        /// <summary>
        /// Loads the part's drawing into the viewer, but only when the row has entity links and the
        /// modeler's current page is a ViewerPanelViewModel. It scans every
        /// DrawingSelectionViewModel page for a drawing whose DrawingId text equals the first
        /// link's DrawingId; for example, 42 matches "42". A drawing whose ViewerURN equals
        /// JavaScriptInteractor.NewUrn is skipped. A match changes the viewer drawing, passing the
        /// line group handles, and is recorded as DisplayedDrawing.
        /// </summary>
        private void ShowDrawing(PartInfoViewModel piVM)
        {
            if (piVM.PartRow.EntityLinks.Count > 0)
            {
                ViewerPanelViewModel drawVM = ClientApp.ModelerViewModel.CurrentPage as ViewerPanelViewModel;
                if (drawVM != null)
                {
                    foreach (ModelingViewModel mvm in ClientApp.ModelerViewModel.Pages)
                    {
                        DrawingSelectionViewModel dsVM = mvm as DrawingSelectionViewModel;
                        if (dsVM != null)
                        {
                            foreach (DrawingInfoViewModel divm in dsVM.DrawingsList)
                            {
                                int id = piVM.PartRow.EntityLinks.ElementAt( 0 ).DrawingId;
                                if ( divm.DrawingId == id.ToString() && divm.ViewerURN != JavaScriptInteractor.NewUrn )
                                {
                                    JavaScriptInteractor.changeDrawing(divm.ViewerURN, getLineGroupHandlers());
                                    drawVM.DisplayedDrawing = divm;
                                    // Ends only the inner loop; the remaining pages are still
                                    // scanned.
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress of the selected line as given by its ProgressByAngle, or 0 when no line is
        /// selected.
        /// </summary>
        public int LineProgressByAngle
        {
            get
            {
                if (SelectedLine != null) { 
                    return SelectedLine.ProgressByAngle;
                }
                return 0;
            }
        }
    }
}
