/*
 * Shows the shared global card collection as a WPF list with GridView columns, and supports
 * selection, dragging of cards, keyboard shortcuts and sorting by column header. On Loaded or
 * ReloadListView, column definitions come from the project's saved list-view setting or a fixed
 * default set. Each definition builds two columns: a visible one in WSlist that carries its field
 * ID in a static XFieldID property for sorting, and a twin in HideListView, which shows the
 * dragged cards under the pointer. Query results and inserted cards arrive through system events
 * and are queued onto this control's Dispatcher before the global collection is changed.
 * HideListView must be created by Loaded before a drag starts.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using WSAUtilityUI;
using WSBSystem;
using WSBKernel;
using WCSQLDB;
using WSACategory;

namespace WSAListView
{
    /// <summary>
    /// Interaction logic for WSAListView.xaml
    /// </summary>
    public partial class WListViewPanel : UserControl
    {
        /// <summary>
        /// Matches InsertDelegateMethod so Dispatcher.BeginInvoke can run it with a two-element
        /// object array holding sender and event args, in that order.
        /// </summary>
        public delegate void InsertDelegate(object o, CardEventArgs myArg);
        /// <summary>
        /// Matches UpdateContact; the object array built in ListView_OnGetCard must list query ID,
        /// card and state in exactly this parameter order.
        /// </summary>
        public delegate void UpdateDelegate(System.Guid QueryID, WSCard aCard, WCSQLDB.SQLCommandState state);
        /// <summary>
        /// Window-relative position recorded on left button down; WSlist_MouseMove measures drag
        /// distance from it.
        /// </summary>
        protected System.Windows.Point m_startPoint;
        /// <summary>
        /// Off-screen list rebuilt with the same columns in Loaded and ReloadListView, refilled
        /// with the selected cards before each drag and rendered by the drag adorner; it is null
        /// until one of those two methods has run.
        /// </summary>
        ListView HideListView = null;
        /// <summary>
        /// True only while StartDragInProcAdorner is blocked inside DoDragDrop.
        /// </summary>
        Boolean IsDragging = false;

        /// <summary>
        /// Adorner that draws HideListView under the pointer during a drag; DragScope_DragOver
        /// moves it and it is cleared to null when the drag ends.
        /// </summary>
        private DragAdorner _adorner = null;
        private AdornerLayer _layer;

        /// <summary>
        /// Static so every instance shares one registration: registering the same name twice for
        /// the same owner type throws, so the constructor registers it only while this is still
        /// null.
        /// </summary>
        private static System.Windows.DependencyProperty m_fieldIDProperty = null;
        private System.Windows.DependencyProperty GetFieldIDProperty()
        {
            return m_fieldIDProperty;
        }

        /// <summary>
        /// Returns the global observable collection itself, so Sort sorts its default view and
        /// removals here change the shared data.
        /// </summary>
        public ObservableCollection<WSCard> CardCollection
        {
            get { return WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection; }
        }
        private FrameworkElement _dragScope;

        /// <summary>
        /// Replaced wholesale by LoadColumnSetting when project settings exist, otherwise appended
        /// to by InitialColumnList; each entry yields one visible column.
        /// </summary>
        public List<ColumnDefine> ColumnDefList = new List<ColumnDefine>();

        /// <summary>
        /// Mouse and wheel hooks attach at construction, while columns and system events wait for
        /// Loaded, when the system objects are queried.
        /// </summary>
        public WListViewPanel()
        {
            InitializeComponent();
            // Guarded because a second DependencyProperty.Register with the same name and owner
            // type throws.
            if (m_fieldIDProperty == null)
                m_fieldIDProperty = System.Windows.DependencyProperty.Register("XFieldID", typeof(WCFieldID), typeof(GridViewColumn));
            WSlist.SelectionChanged += new SelectionChangedEventHandler(WSlist_SelectionChanged);
            WSlist.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(WSlist_PreviewMouseLeftButtonDown);
            WSlist.MouseMove += new MouseEventHandler(WSlist_MouseMove);
            WSlist.PreviewMouseWheel += new MouseWheelEventHandler(WSlist_PreviewMouseWheel);
            this.Loaded += new RoutedEventHandler(WListViewPanel_Loaded);
        }

        /// <summary>
        /// Rebuilds all columns when the system raises a list-view reload, and ignores events
        /// raised with a null sender.
        /// </summary>
        void WListViewPanel_OnListViewReload(object sender, EventArgs e)
        {
            if (sender != null)
                ReloadListView();
        }

        /// <summary>
        /// A wheel scroll detaches the auto-scroll handler that OnViewModeSwitch attaches, so later
        /// container generation no longer pulls the view back to the current card; removing a
        /// handler that is not attached does nothing.
        /// </summary>
        private void WSlist_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            WSlist.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);
        }

        /// <summary>
        /// Query results are dropped unless their command ID equals the collection's current query
        /// ID; matching results are queued onto the UI thread, where UpdateContact checks the ID
        /// again because a new query may start before the queued call runs.
        /// </summary>
        private void ListView_OnGetCard(object sender, GetCardEventArgs e)
        {
            Guid aGuid = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID();
            // 解決連續切換 Label 時，會造成搜尋出錯的問題
            if (e.CommandID == aGuid)
            {
                Object[] objs = new Object[] { e.CommandID, e.m_Card, e.state };
                this.Dispatcher.BeginInvoke(new UpdateDelegate(UpdateContact), objs);
            }
        }

        /// <summary>
        /// Adds every inserted card to the global collection and raises an Add notification for
        /// each, but only when a current category exists and its ID is non-empty; otherwise the
        /// inserted cards are not shown.
        /// </summary>
        public void InsertDelegateMethod(object o, CardEventArgs insertArg)
        {
            if (WSSystem.GetSystem().GetGlobalObj() != null)
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory() != null)
                {
                    string CurrentCID = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID;
                    if (CurrentCID.Length > 0)
                    {
                        List<WSCard> lst = insertArg.rCardList;
                        foreach (WSCard aCard in lst)
                        {
                            WSSystem.GetSystem().GetGlobalObj().CardCollection.Add(aCard);
                            WSSystem.GetSystem().GetEvent().NotifyCardCollectionChange(this, aCard, CardCollectionArgActions.Add);
                        }
                    }
                }
        }

        /// <summary>
        /// Marshals the insert onto this control's Dispatcher, passing this control as the sender
        /// argument.
        /// </summary>
        private void ListView_OnCardInserted(object sender, CardEventArgs e)
        {
            Object[] objs = new Object[] { this, e };
            this.Dispatcher.BeginInvoke(new InsertDelegate(InsertDelegateMethod), objs);
        }

        /// <summary>
        /// Double-clicking a row switches the whole application to note view without edit mode; the
        /// call is skipped if the system or command object is missing.
        /// </summary>
        private void ListViewItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //檢查為 null 時，放掉該事件。
            if (WSSystem.GetSystem() != null && WSSystem.GetSystem().GetCommand() != null)
                WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.NoteView, EditCmd.NoEditMode);
        }

        /// <summary>
        /// Builds a fresh WSContextMenu on every right-button release and attaches it to the list,
        /// first detaching the previous menu.
        /// </summary>
        private void ListViewItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            ContextMenu menu = new WSContextMenu();
            WSlist.ContextMenu = null;
            WSlist.ContextMenu = menu;
        }

        /// <summary>
        /// Walks up the visual tree starting from current itself and returns the first element of
        /// type T, or null once the root is passed; for example, a TextBlock inside a cell yields
        /// its enclosing ListViewItem.
        /// </summary>
        private static T FindAnchestor<T>(DependencyObject current)
            where T : DependencyObject
        {
            do
            {
                if (current is T)
                {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            while (current != null);
            return null;
        }

        /// <summary>
        /// Chooses the drag cursor from the category under the mouse and the category being viewed:
        /// from an ordinary category, a root category target shows No; from the recycle bin, a
        /// recycle target shows No; anything else shows Arrow.
        /// </summary>
        private void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            if (WSSystem.GetSystem().GetGlobalObj() != null)
                if (WSSystem.GetSystem().GetGlobalObj().CardCollection != null)
                {
                    CateItem cateMouseOver = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMouseOverCategory();
                    CateItem cateCurrent = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                    // With no category under the mouse the cursor keeps its last value, but it is
                    // still applied below.
                    if (cateMouseOver != null)
                    {
                        if (!WCSpecCategory.IsRecycle(cateCurrent.ID))
                        {
                            // System's can not drag card to System's
                            if (WCSpecCategory.IsRoot(cateMouseOver.ID))
                            {
                                this.Cursor = System.Windows.Input.Cursors.No;
                            }
                            else
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                        }
                        else
                        {
                            // Trash system can not get card from those
                            if (WCSpecCategory.IsRecycle(cateMouseOver.ID))
                                this.Cursor = System.Windows.Input.Cursors.No;
                            else
                                this.Cursor = System.Windows.Input.Cursors.Arrow;
                        }
                    }

                    // Handled with UseDefaultCursors turned off, so the system's default drag
                    // cursors do not replace the one just chosen.
                    Mouse.SetCursor(this.Cursor);
                    e.UseDefaultCursors = false;
                    e.Handled = true;
                }
        }


        /// <summary>
        /// Starts a drag once the left button is held and the pointer has moved beyond the system
        /// drag threshold, then after the drag removes from the view every card that no longer
        /// belongs to the current category.
        /// </summary>
        private void WSlist_MouseMove(object sender, MouseEventArgs e)
        {
            // Get the current mouse position
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Cards cannot be dragged while the recycle bin is being viewed; the method
                // returns before any threshold check.
                if (WCSpecCategory.IsRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory().ID))
                    return;

                System.Windows.Point mousePos = e.GetPosition(null);

                // Either axis alone can trigger the drag; for example, a 5-pixel horizontal move
                // with a 4-pixel minimum starts it even with no vertical movement.
                if (Math.Abs(mousePos.X - m_startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                    Math.Abs(mousePos.Y - m_startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                {
                    // The drag starts only when the pointer is over a list row; movement over
                    // headers or empty space does nothing.
                    ListViewItem listViewItem = FindAnchestor<ListViewItem>((DependencyObject)e.OriginalSource);
                    if (listViewItem != null)
                    {
                        if (WSSystem.GetSystem() != null)
                            if (WSSystem.GetSystem().GetGlobalObj() != null)
                            {
                                // HideListView is refilled from the current selection so the
                                // adorner shows every card being dragged, not only the row under
                                // the pointer.
                                HideListView.Items.Clear();
                                List<WSCard> cards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                                foreach (WSCard card in cards)
                                {
                                    HideListView.Items.Add(card);
                                }
                                // Start a drag operation
                                // Code snippet adds DragScope and AdornerLayer support
                                StartDragInProcAdorner(e, listViewItem);
                                // DoDragDrop inside StartDragInProcAdorner blocks until the drop
                                // or cancel, so this index and the move target read below reflect
                                // the state after the drop.
                                int ind = WSlist.SelectedIndex;
                                CateItem cateSource = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCategory();
                                CateItem cateTarget = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveTargetCate();
                                // Removal rules for each moved card: from an ordinary category
                                // into the recycle bin it always leaves the view; from a non-root
                                // category into another category it leaves only if its category
                                // list no longer contains the source; from a root category it
                                // stays; from the recycle bin it always leaves.
                                foreach (WSCard card in WSSystem.GetSystem().GetGlobalObj().CardCollection.GetMoveCard())
                                {
                                    bool bFind = false;
                                    if (!WCSpecCategory.IsRecycle(cateSource.ID))
                                    {
                                        if (WCSpecCategory.IsRecycle(cateTarget.ID))
                                        {
                                            this.CardCollection.Remove(card);
                                            WSSystem.GetSystem().GetEvent().NotifyCardCollectionChange(this, card, CardCollectionArgActions.Remove);
                                        }
                                        else
                                        {
                                            if (!WCSpecCategory.IsRoot(cateSource.ID))
                                            {
                                                // Linear search of the card's categories for the
                                                // source ID, stopping at the first match.
                                                for (int i = 0; i < card.Category.Count; i++)
                                                {
                                                    if (card.Category[i].ID == cateSource.ID)
                                                    {
                                                        bFind = true;
                                                        break;
                                                    }
                                                }
                                                if (!bFind)
                                                {
                                                    this.CardCollection.Remove(card);
                                                    WSSystem.GetSystem().GetEvent().NotifyCardCollectionChange(this, card, CardCollectionArgActions.Remove);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        this.CardCollection.Remove(card);
                                        WSSystem.GetSystem().GetEvent().NotifyCardCollectionChange(this, card, CardCollectionArgActions.Remove);
                                    }
                                }
                                // Keeps the selection near where it was: with 4 cards left and old
                                // index 2, index 2 stays selected; with old index 4, 4 is out of
                                // range so index 3, the last card, is selected; with old index -1
                                // the selection is cleared.
                                if (ind < CardCollection.Count)
                                {
                                    WSlist.SelectedIndex = ind;
                                }
                                else
                                {
                                    if (ind - 1 < CardCollection.Count)
                                    {
                                        if (ind - 1 >= 0)
                                            WSlist.SelectedIndex = ind - 1;
                                    }
                                }
                            }
                    }
                }
            }
        }
        /// <summary>
        /// Element that hosts the adorner and receives the drag events; StartDragInProcAdorner sets
        /// it to the main window's content on every drag.
        /// </summary>
        public FrameworkElement DragScope
        {
            get { return _dragScope; }
            set { _dragScope = value; }
        }

        /// <summary>
        /// Set by DragScope_DragLeave when the pointer leaves the window content, and read by
        /// DragScope_QueryContinueDrag to cancel the drag.
        /// </summary>
        private Boolean _dragHasLeftScope = false;

        /// <summary>
        /// Attaches the feedback and scope handlers, adds the adorner, runs the blocking
        /// DoDragDrop, then restores AllowDrop and removes the adorner and handlers; the handlers
        /// must be attached first because all drag events fire while DoDragDrop is still running.
        /// </summary>
        private void StartDragInProcAdorner(MouseEventArgs e,
        System.Windows.Controls.ListViewItem listViewItem)
        {
            DragScope = System.Windows.Application.Current.MainWindow.Content as FrameworkElement;
            Debug.Assert(DragScope != null);

            bool previousDragScopeAllowDrop = DragScope.AllowDrop;
            // AllowDrop is forced on so DragOver events reach the scope and the adorner can follow
            // the pointer; the earlier value is restored after the drag.
            DragScope.AllowDrop = true;

            GiveFeedbackEventHandler feedbackhandler = new GiveFeedbackEventHandler(DragSource_GiveFeedback);
            WSlist.GiveFeedback += feedbackhandler;

            DragEventHandler draghandler = new DragEventHandler(DragScope_DragOver);
            DragScope.PreviewDragOver += draghandler;

            DragEventHandler dragleavehandler = new DragEventHandler(DragScope_DragLeave);
            DragScope.DragLeave += dragleavehandler;

            QueryContinueDragEventHandler queryhandler = new QueryContinueDragEventHandler(DragScope_QueryContinueDrag);
            DragScope.QueryContinueDrag += queryhandler;
            // PreviewDrop takes the adorner away at the moment of the drop, before the blocking
            // call returns.
            DragScope.PreviewDrop += new DragEventHandler(DragScope_PreviewDrop);
            // Create the adorner and initialize the location 
            // to the current mouse position (relative to DragScope).
            HideListView.UpdateLayout();
            // The adorner is sized from the dragged row's actual width and height.
            _adorner = new DragAdorner(DragScope, HideListView, true, 0.5, listViewItem.ActualWidth, listViewItem.ActualHeight);

            // Add the adorner to the adorner layer of the DragScope.
            _layer = AdornerLayer.GetAdornerLayer(DragScope);
            _layer.Add(_adorner);
            IsDragging = true;
            _dragHasLeftScope = false;
            List<WSCard> cards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
            // The payload is the selected card list under the custom format name "WSCardFormat";
            // drop targets must ask for that same string to read it.
            DataObject dataObject = new DataObject("WSCardFormat", cards);
            // Blocks until the user drops or cancels; only the Copy effect is offered.
            DragDropEffects finalEffects = DragDrop.DoDragDrop(
                listViewItem, dataObject, DragDropEffects.Copy);

            DragScope.AllowDrop = previousDragScopeAllowDrop;

            // Clean up the drag
            _layer.Remove(_adorner);
            _adorner = null;
            WSlist.GiveFeedback -= feedbackhandler;

            DragScope.DragLeave -= dragleavehandler;
            DragScope.QueryContinueDrag -= queryhandler;
            DragScope.PreviewDragOver -= draghandler;
            IsDragging = false;
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Takes the adorner off the scope's adorner layer as soon as a drop happens anywhere in
        /// the scope.
        /// </summary>
        void DragScope_PreviewDrop(object sender, DragEventArgs e)
        {
            if (_adorner != null)
                AdornerLayer.GetAdornerLayer(DragScope).Remove(_adorner);
        }

        /// <summary>
        /// Once the pointer has left the window content, the next query cancels the drag instead of
        /// letting it continue outside the application.
        /// </summary>
        void DragScope_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            if (this._dragHasLeftScope)
            {
                e.Action = DragAction.Cancel;
                e.Handled = true;
            }
        }

        /// <summary>
        /// DragLeave also fires when the pointer moves between child elements, so it counts as
        /// leaving only when raised by the scope itself and the point lies outside the scope's
        /// content bounds.
        /// </summary>
        void DragScope_DragLeave(object sender, DragEventArgs e)
        {
            if (e.OriginalSource == DragScope)
            {
                Point p = e.GetPosition(DragScope);
                Rect r = VisualTreeHelper.GetContentBounds(DragScope);
                if (!r.Contains(p))
                {
                    this._dragHasLeftScope = true;
                    e.Handled = true;
                }
            }
            // The cursor is reset to Arrow on every leave, including moves between child elements.
            this.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        /// <summary>
        /// Attached as PreviewDragOver so the adorner keeps following the pointer even where a
        /// child element handles DragOver itself; its offsets are the pointer position relative to
        /// DragScope.
        /// </summary>
        void DragScope_DragOver(object sender, DragEventArgs args)
        {
            if (_adorner != null)
            {
                _adorner.LeftOffset = args.GetPosition(DragScope).X;
                _adorner.TopOffset = args.GetPosition(DragScope).Y;
            }
        }

        /// <summary>
        /// Records the drag start point and detaches the auto-scroll handler, so a user click ends
        /// the scrolling to the current card started by OnViewModeSwitch.
        /// </summary>
        private void WSlist_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            WSlist.ItemContainerGenerator.StatusChanged -= new EventHandler(ItemContainerGenerator_StatusChanged);
            m_startPoint = e.GetPosition(null);
        }

        /// <summary>
        /// Unsubscribes before subscribing so repeated calls from Loaded and ReloadListView leave
        /// exactly one handler per event. Returns true when ColumnDefList is non-empty; if the
        /// project or its setting is missing, the list keeps its previous contents, so an earlier
        /// non-empty list still returns true.
        /// </summary>
        internal Boolean LoadColumnSetting()
        {
            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnGetCard -= new WSEvent.EventGetCard(ListView_OnGetCard);
                WSSystem.GetSystem().GetEvent().OnCardInserted -= new WSEvent.EventCard(ListView_OnCardInserted);
                WSSystem.GetSystem().GetEvent().OnGetCard += new WSEvent.EventGetCard(ListView_OnGetCard);
                WSSystem.GetSystem().GetEvent().OnCardInserted += new WSEvent.EventCard(ListView_OnCardInserted);
                if (WSSystem.GetSystem().GetCurrProject() != null)
                    if (WSSystem.GetSystem().GetCurrProject().GetProjectSetting() != null)
                        ColumnDefList = WSSystem.GetSystem().GetCurrProject().GetProjectSetting().GetListViewColumn().GetDispaly();
                if (ColumnDefList != null && ColumnDefList.Count > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Appends ten default columns with fixed pixel widths; it does not clear the list first.
        /// </summary>
        internal void InitialColumnList()
        {
            // 選初始選項
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_DefaultTitle, 110));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_ExtType, 100));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_Grade, 100));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_File16_DefAuthor, 120));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_File13_DefSource, 120));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_File12_AddDate, 100));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_File21_ModifyTime, 160));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_File8_Desc, 180));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_LabelID, 100));
            ColumnDefList.Add(new ColumnDefine(WCFieldID.WCFID_ID, 150));
        }

        /// <summary>
        /// Builds a definition per visible column from its ColumnDefine header and current width,
        /// copies the alignment from the matching ColumnDefList entry and saves the list through
        /// ListColumn.
        /// </summary>
        public void SaveDisplayColumn()
        {
            // 要把欄寬計算出來存起來
            List<ColumnDefine> lcol = new List<ColumnDefine>();
            foreach (GridViewColumn column in listGridView.Columns)
            {
                ColumnDefine cdf = new ColumnDefine();

                if (column.Header is ColumnDefine)
                {
                    ColumnDefine cf = (ColumnDefine)column.Header;
                    cdf.wcField = cf.wcField;
                }
                // The double width is truncated to an integer, so a column dragged to 123.7 pixels
                // is stored as 123.
                cdf.uWidth = (uint)column.Width;
                foreach (ColumnDefine aC in ColumnDefList)
                {
                    if (aC.wcField == cdf.wcField)
                    {
                        cdf.colAlign = aC.colAlign;
                        break;
                    }
                }
                // Columns whose field stays WCFID_NULL, such as ones whose header is not a
                // ColumnDefine, are left out of the saved list.
                if (cdf.wcField != WCFieldID.WCFID_NULL)
                    lcol.Add(cdf);
            }
            ListColumn lc = new ListColumn();
            lc.SaveDispaly(lcol);
        }
        /// <summary>
        /// Clears the visible columns, reloads the definitions and builds a new HideListView,
        /// repeating the column construction done in Loaded but without subscribing to the view
        /// events.
        /// </summary>
        public void ReloadListView()
        {
            listGridView.Columns.Clear();

            Boolean bDBExisted = LoadColumnSetting();
            if (!bDBExisted)
                InitialColumnList();

            HideListView = new ListView();
            GridView gv = new GridView();
            HideListView.View = gv;
            foreach (ColumnDefine c in ColumnDefList)
            {
                if (WSSystem.GetSystem() != null)
                {
                    // The header text comes from the display card's field name and is stored back
                    // into the definition, which is itself used as the column header.
                    string DisplayName = WSSystem.GetSystem().GetDisplayCard().FieldName(c.wcField);
                    c.SetName(DisplayName);
                    uint width = c.uWidth;

                    // 解決 不同 Property 重覆綁定 GridViewColumn 會發應倒數第二個 Binding 值 的 bug
                    GridViewColumn gvc = new GridViewColumn();
                    // Stores the field ID on the column itself; WSlist_Click reads it back to know
                    // which field to sort by.
                    gvc.SetCurrentValue(m_fieldIDProperty, c.wcField);
                    // The header is the ColumnDefine object, which SaveDisplayColumn later reads
                    // to recover the field.
                    gvc.Header = c;
                    gvc.Width = width;

                    DataTemplate aTemplate = new DataTemplate();
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                    factory.SetValue(TextBlock.TextAlignmentProperty, c.colAlign);
                    string idstring = "";
                    // Fields in the WCFCID_DDB category bind to Name[n].Name using the field's
                    // sequence number, and other fields bind to the card's integer indexer; for
                    // example, a field whose numeric value is 7 gets the path "[7]".
                    if (WSField.GetCateID(c.wcField) == WCFieldCateID.WCFCID_DDB)
                    {// DDB ID
                        int iSeq = WSField.GetFieldSeq(c.wcField);
                        idstring = "Name[" + iSeq.ToString() + "].Name";
                    }
                    else
                        idstring = "[" + (int)(c.wcField) + "]";
                    Binding bindingName = new Binding(idstring);
                    // Only the label column converts its raw value for display.
                    if (c.wcField == WCFieldID.WCFID_LabelID)
                        bindingName.Converter = new LabelIDConverter();
                    factory.SetBinding(TextBlock.TextProperty, bindingName);

                    // A binding with no path passes the whole card, letting the converter choose
                    // the font weight from the card.
                    Binding bindingWeight = new Binding();
                    bindingWeight.Converter = new FontStyleConverter();
                    factory.SetBinding(TextBlock.FontWeightProperty, bindingWeight);

                    aTemplate.VisualTree = factory;
                    gvc.CellTemplate = aTemplate;
                    listGridView.Columns.Add(gvc);

                    // The same stretch style is reassigned to HideListView on every column; one
                    // assignment would give the same result.
                    Style containerStyle = new Style();
                    containerStyle.TargetType = typeof(ListViewItem);
                    containerStyle.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
                    HideListView.ItemContainerStyle = containerStyle;

                    // Twin column for the drag image: same width and cell binding, but a plain
                    // string header and no field ID, since nothing sorts or saves it.
                    GridViewColumn aGVC = new GridViewColumn();
                    aGVC.Header = DisplayName;
                    aGVC.Width = width;
                    string aBindingPath = "";
                    if (WSField.GetCateID(c.wcField) == WCFieldCateID.WCFCID_DDB)
                    {// DDB ID
                        int iSeq = WSField.GetFieldSeq(c.wcField);
                        aBindingPath = "Name[" + iSeq.ToString() + "].Name";
                    }
                    else
                        aBindingPath = "[" + (int)(c.wcField) + "]";
                    DataTemplate aDT = new DataTemplate();
                    Binding aBinding = new Binding(aBindingPath);
                    if (c.wcField == WCFieldID.WCFID_LabelID)
                        aBinding.Converter = new LabelIDConverter();
                    FrameworkElementFactory cellFactory = new FrameworkElementFactory(typeof(TextBlock));
                    cellFactory.SetValue(TextBlock.TextAlignmentProperty, c.colAlign);
                    cellFactory.SetBinding(TextBlock.TextProperty, aBinding);

                    Binding aBDWeight = new Binding();
                    aBDWeight.Converter = new FontStyleConverter();
                    cellFactory.SetBinding(TextBlock.FontWeightProperty, aBDWeight);

                    aDT.VisualTree = cellFactory;
                    aGVC.CellTemplate = aDT;
                    gv.Columns.Add(aGVC);
                }
            }
        }


        /// <summary>
        /// First load builds the columns exactly like ReloadListView and then subscribes to
        /// view-mode, reload and column-save events.
        /// </summary>
        private void WListViewPanel_Loaded(object sender, RoutedEventArgs e)
        {
            DependencyProperty dependencyProperty = GetFieldIDProperty();

            this.KeyUp += new System.Windows.Input.KeyEventHandler(WListViewPanel_KeyUp);
            // ListView 給 GridViewColumnHeader 和其他的 GridViewColumns 建立 GridView Template 的時候用到
            Boolean bDBExisted = LoadColumnSetting();
            if (!bDBExisted)
                InitialColumnList();

            HideListView = new ListView();
            GridView gv = new GridView();
            HideListView.View = gv;
            foreach (ColumnDefine c in ColumnDefList)
            {
                if (WSSystem.GetSystem() != null)
                {
                    string DisplayName = WSSystem.GetSystem().GetDisplayCard().FieldName(c.wcField);
                    c.SetName(DisplayName);
                    uint width = c.uWidth;

                    // 解決 不同 Property 重覆綁定 GridViewColumn 會發應倒數第二個 Binding 值 的 bug
                    GridViewColumn gvc = new GridViewColumn();
                    gvc.SetCurrentValue(dependencyProperty, c.wcField);
                    gvc.Header = c;
                    gvc.Width = width;

                    DataTemplate aTemplate = new DataTemplate();
                    FrameworkElementFactory factory = new FrameworkElementFactory(typeof(TextBlock));
                    factory.SetValue(TextBlock.TextAlignmentProperty, c.colAlign);
                    string idstring = "";
                    if (WSField.GetCateID(c.wcField) == WCFieldCateID.WCFCID_DDB)
                    {// DDB ID
                        int iSeq = WSField.GetFieldSeq(c.wcField);
                        idstring = "Name[" + iSeq.ToString() + "].Name";
                    }
                    else
                        idstring = "[" + (int)(c.wcField) + "]";
                    Binding bindingName = new Binding(idstring);
                    if (c.wcField == WCFieldID.WCFID_LabelID)
                    {

                        bindingName.Converter = new LabelIDConverter();
                    }
                    factory.SetBinding(TextBlock.TextProperty, bindingName);

                    Binding bindingWeight = new Binding();
                    bindingWeight.Converter = new FontStyleConverter();
                    factory.SetBinding(TextBlock.FontWeightProperty, bindingWeight);

                    aTemplate.VisualTree = factory;
                    gvc.CellTemplate = aTemplate;
                    listGridView.Columns.Add(gvc);

                    Style containerStyle = new Style();
                    containerStyle.TargetType = typeof(ListViewItem);
                    containerStyle.Setters.Add(new Setter(System.Windows.Controls.Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch));
                    HideListView.ItemContainerStyle = containerStyle;

                    GridViewColumn aGVC = new GridViewColumn();
                    aGVC.Header = DisplayName;
                    aGVC.Width = width;
                    string aBindingPath = "";
                    if (WSField.GetCateID(c.wcField) == WCFieldCateID.WCFCID_DDB)
                    {// DDB ID
                        int iSeq = WSField.GetFieldSeq(c.wcField);
                        aBindingPath = "Name[" + iSeq.ToString() + "].Name";
                    }
                    else
                        aBindingPath = "[" + (int)(c.wcField) + "]";
                    DataTemplate aDT = new DataTemplate();
                    Binding aBinding = new Binding(aBindingPath);
                    if (c.wcField == WCFieldID.WCFID_LabelID)
                    {

                        aBinding.Converter = new LabelIDConverter();
                    }

                    FrameworkElementFactory cellFactory = new FrameworkElementFactory(typeof(TextBlock));
                    cellFactory.SetValue(TextBlock.TextAlignmentProperty, c.colAlign);
                    cellFactory.SetBinding(TextBlock.TextProperty, aBinding);

                    Binding aBDWeight = new Binding();
                    aBDWeight.Converter = new FontStyleConverter();
                    cellFactory.SetBinding(TextBlock.FontWeightProperty, aBDWeight);

                    aDT.VisualTree = cellFactory;
                    aGVC.CellTemplate = aDT;
                    gv.Columns.Add(aGVC);
                }
            }

            if (WSSystem.GetSystem() != null)
            {
                WSSystem.GetSystem().GetEvent().OnViewModeSwitch += new WSEvent.EventSwitchModeChange(OnViewModeSwitch);
                WSSystem.GetSystem().GetEvent().OnListViewReload += new WSEvent.EventListViewReload(WListViewPanel_OnListViewReload);
                WSSystem.GetSystem().GetEvent().OnListViewColumnSave += new WSEvent.EventListViewColumnSave(WListViewPanel_OnListViewColumnSave);
                // Hands the list's sorted item view to the global collection, so it can follow the
                // on-screen sorted order.
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SortedCardCollection = WSlist.Items;
            }
        }

        /// <summary>
        /// Delete moves the selected cards to the recycle bin of the current label through a modal
        /// progress dialog, then deletes them from the collection; Ctrl+End selects the last row
        /// and Ctrl+Home the first.
        /// </summary>
        private void WListViewPanel_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                CateItem toDel = new CateItem();
                // Builds a category object that stands for the recycle bin of the current label,
                // which the progress dialog uses as the target.
                toDel.ID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel()));
                toDel.Name = "Recycle Bin";
                ProgressDialog progressDial = new ProgressDialog(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards(), toDel);
                progressDial.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                progressDial.ShowDialog();
                foreach (WSCard card in WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards())
                {
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(card);
                }
            }
            else if (e.Key == Key.End)
            {
                bool bCtrlKeyDown = Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
                if (bCtrlKeyDown)
                {
                    // On an empty list this sets the index to -1, which clears the selection.
                    this.WSlist.SelectedIndex = this.WSlist.Items.Count - 1;
                }
            }
            else if (e.Key == Key.Home)
            {
                bool bCtrlKeyDown = Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl);
                if (bCtrlKeyDown)
                {
                    // Checked so an empty list never gets index 0.
                    if (WSlist.Items.Count > 0)
                        WSlist.SelectedIndex = 0;
                }
            }
        }

        private void WListViewPanel_OnListViewColumnSave(object sender, EventArgs e)
        {
            SaveDisplayColumn();
        }

        /// <summary>
        /// Checks again that the card belongs to the current, non-empty query, since the ID may
        /// have changed while this call waited in the dispatcher queue. Append selects the first
        /// row, Insert selects the first row only when nothing is selected, and Insert and other
        /// states scroll to the current card.
        /// </summary>
        public void UpdateContact(System.Guid QueryID, WSCard aCard, SQLCommandState state)
        {
            Guid aGuid = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetQueryID();
            if ((aGuid != System.Guid.Empty) && (aGuid == QueryID))
            {
                // 解決連續切換 Label 時，會造成搜尋出錯的問題
                if (aCard != null)
                {
                    if (state == SQLCommandState.Append)
                    {
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.Add(aCard);
                        SetSelectItemIndex(0);
                    }
                    else if (state == SQLCommandState.Insert)
                    {
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.Add(aCard);
                        if (GetSelectItemIndex() < 0)
                            SetSelectItemIndex(0);

                        WSCard aCurrentCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                        if (aCurrentCard != null)
                        {
                            WSlist.ScrollIntoView(aCurrentCard);
                        }
                    }
                    else
                    {
                        WSSystem.GetSystem().GetGlobalObj().CardCollection.Add(aCard);
                        WSCard aCurrentCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                        if (aCurrentCard != null)
                        {
                            WSlist.ScrollIntoView(aCurrentCard);
                        }
                    }
                    WSSystem.GetSystem().GetEvent().NotifyCardCollectionChange(this, aCard, CardCollectionArgActions.Add);
                }
                else
                    WSSystem.GetSystem().WriteLog("WSAListView", WSBUtility.LOG_LEVEL.ERROR, "Query occur error");
            }
        }

        /// <summary>
        /// When the view returns to list mode, the list selection is rebuilt from the global
        /// selected cards, and an auto-scroll handler is attached that brings the current card into
        /// view once item containers exist.
        /// </summary>
        private void OnViewModeSwitch(object sender, WSBSystem.SwitchModeEventArgs e)
        {
            // 由 Note View 跳回 List View 時，要恢復被選取的項目
            if (e.CurrentVM == WSBSystem.ViewMode.ListView)
            {
                List<WSCard> SelectedCards = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetSelectCards();
                if (SelectedCards.Count > 0)
                {
                    // Cleared only when there is something to restore, so an empty global
                    // selection leaves the list selection untouched.
                    WSlist.SelectedItems.Clear();
                    foreach (WSCard aCard in SelectedCards)
                    {
                        WSlist.SelectedItems.Add(aCard);
                    }
                }
                WSlist.ItemContainerGenerator.StatusChanged += new EventHandler(ItemContainerGenerator_StatusChanged);
            }
        }

        /// <summary>
        /// Runs on each generator status change while attached; once containers are generated for a
        /// non-empty list whose last item is a card, it scrolls the current card into view. It
        /// stays attached until a mouse click or wheel detaches it.
        /// </summary>
        private void ItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            if (WSlist.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                if (WSlist.Items.Count > 0)
                {
                    WSCard aCard = WSlist.Items[WSlist.Items.Count - 1] as WSCard;
                    if (aCard == null)
                        return;

                    WSCard aCurrentCard = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
                    int inCurrentIndex = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCardIndex();
                    WSlist.ScrollIntoView(aCurrentCard);
                }
            }
        }

        /// <summary>
        /// Copies the list's selected items into the global collection, with the position of the
        /// primary SelectedItem inside SelectedItems as the current index; for example, selected A,
        /// B, C with B primary gives index 1. Then it raises a selection-change event with that
        /// card.
        /// </summary>
        private void WSlist_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<WSCard> aList = new List<WSCard>();
            WSCard currentCard = null;
            if (WSlist.SelectedItem != null)
            {
                currentCard = (WSCard)WSlist.SelectedItem;
            }
            int i = 0;
            int currentIndex = 0;
            foreach (WSCard item in WSlist.SelectedItems)
            {
                if (currentCard.CardID == item.CardID)
                    currentIndex = i;
                aList.Add(item);
                i++;
            }
            // When nothing is selected the list is empty and the index stays 0.
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetSelectCards(aList, currentIndex);
            WSSystem.GetSystem().GetEvent().NotifyCardSelectedChange(sender, currentCard);
        }

        public void SetSelectItemIndex(int index)
        {
            WSlist.SelectedIndex = index;
        }

        public int GetSelectItemIndex()
        {
            return WSlist.SelectedIndex;
        }

        /// <summary>
        /// Deletes the card from the database first and removes it from the collection only on
        /// success, then reselects the same index or the one before it; returns false when there is
        /// no project or the deletion fails.
        /// </summary>
        public Boolean Delete(WSCard aCard)
        {
            if (WSSystem.GetSystem().GetCurrProject() != null)
            {
                WSResult aResult = WSSystem.GetSystem().GetDB().DeleteCard(WSSystem.GetSystem().GetCurrProject().DBID, aCard);
                if (aResult.Success)
                {
                    int oldIndex = WSlist.SelectedIndex;
                    WSSystem.GetSystem().GetGlobalObj().CardCollection.Delete(aCard);
                    // Same reselection rule as after a drag: with old index 3 and 3 cards left,
                    // index 2 is selected.
                    if (oldIndex < WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.Count)
                    {
                        WSlist.SelectedIndex = oldIndex;
                    }
                    else
                    {
                        if (oldIndex - 1 < WSSystem.GetSystem().GetGlobalObj().CardCollection.CardCollection.Count)
                        {
                            if (oldIndex - 1 >= 0)
                                WSlist.SelectedIndex = oldIndex - 1;
                        }
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The field to sort by goes into the system's SortField and the comparer receives only the
        /// direction, so SortField must be set before CustomSort is assigned; assigning CustomSort
        /// re-sorts the default view of the shared card collection.
        /// </summary>
        private void Sort(WSBKernel.WCFieldID sortID, ListSortDirection direction)
        {
            WSSystem.GetSystem().SortField = sortID;
            ListCollectionView lcv = (ListCollectionView)CollectionViewSource.GetDefaultView(CardCollection);
            lcv.CustomSort = new WSCardSort(direction);
        }

        private void ColumnHeader_Drop(object sender, RoutedEventArgs e)
        {

        }
        #region Header Click
        /// <summary>
        /// Header last clicked and its direction, kept so a second click on the same header
        /// reverses the order.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;

        /// <summary>
        /// Sorts by the clicked column's stored field ID: a new header sorts ascending, the same
        /// header toggles, and padding headers are ignored. An arrow template marks the direction,
        /// and the previous header loses its arrow.
        /// </summary>
        private void WSlist_Click(object sender, RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked =
                    e.OriginalSource as GridViewColumnHeader;
            ListSortDirection direction;

            if (headerClicked != null)
            {
                GridViewColumn c = headerClicked.Column;
                if (c != null)
                {
                    DependencyProperty dependencyProperty = GetFieldIDProperty();
                    // Reads the field ID stored on the column by Loaded or ReloadListView.
                    object keyObject = c.GetValue(dependencyProperty);
                    if (keyObject != null)
                    {
                        WCFieldID SortID = (WCFieldID)keyObject;

                        if (headerClicked.Role != GridViewColumnHeaderRole.Padding)
                        {
                            if (headerClicked != _lastHeaderClicked)
                            {
                                direction = ListSortDirection.Ascending;
                            }
                            else
                            {
                                if (_lastDirection == ListSortDirection.Ascending)
                                {
                                    direction = ListSortDirection.Descending;
                                }
                                else
                                {
                                    direction = ListSortDirection.Ascending;
                                }
                            }
                            if (SortID != WCFieldID.WCFID_NULL)
                            {
                                Sort(SortID, direction);

                                if (direction == ListSortDirection.Ascending)
                                {
                                    headerClicked.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowUp"] as DataTemplate;
                                }
                                else
                                {
                                    headerClicked.Column.HeaderTemplate = this.Resources["HeaderTemplateArrowDown"] as DataTemplate;

                                }
                            }
                            else
                            {
                                // A column whose field is WCFID_NULL sorts by WCFID_ID_UINT64 and
                                // gets no arrow template.
                                Sort(WCFieldID.WCFID_ID_UINT64, direction);
                            }

                            if (_lastHeaderClicked != null)
                            {
                                if (_lastHeaderClicked != headerClicked)
                                {
                                    _lastHeaderClicked.Column.HeaderTemplate = null;
                                }
                            }

                            // Both values are saved after every sort, so the next click on this
                            // header reverses the direction.
                            _lastHeaderClicked = headerClicked;
                            _lastDirection = direction;
                        }
                    }
                }
            }
        }
        #endregion
    }
}
