/*
 * Starts the example by opening or creating a card database in the user's local application data
 * folder, then shows a window with a category list docked beside the list view panel. Picking a
 * category makes the shared card collection query that category's cards. During a drag, the
 * collection tracks the category under the pointer, and a drop moves the cards there. On a first
 * run the window adds three sample cards once it has rendered. A switch to note view shows the
 * current card's title in a message box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

using WSAListView;
using WSBKernel;
using WSBSystem;

namespace WSAListViewExample
{
    // The host's part: opens a project, lists the current label's categories beside the card list, and takes the list's drag.
    public class MainWindow : Window
    {
        private ListBox m_CategoryList = new ListBox();
        /// <summary>
        /// True when the database file did not exist before the project was opened; only then are
        /// sample cards added.
        /// </summary>
        private bool m_NewDB;

        /// <summary>
        /// WPF windows and OLE drag-and-drop need the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            string dbID = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WSAListViewExample.db");
            // Existence is read before OpenProject runs, so the flag describes the file as it was
            // at start-up.
            bool bNewDB = !File.Exists(dbID);
            WSSystem.GetSystem().OpenProject(dbID);
            new Application().Run(new MainWindow(bNewDB));
        }

        public MainWindow(bool bNewDB)
        {
            m_NewDB = bNewDB;
            Title = "WSAListView example";
            Width = 1100;
            Height = 500;
            WCLabelID label = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel();
            // Root and Recycle Bin use the current label's special ids: for WCL_MyCard (0) the
            // root is (0 << 8) | 1 = 1, shown as "WCSpec_1", and the bin is 2, "WCSpec_2". The
            // middle entry is an ordinary category with a fixed id.
            m_CategoryList.Items.Add(NewCategory(WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(label)), "All Cards"));
            m_CategoryList.Items.Add(NewCategory("3f2b8c4e-5d1a-4e6b-9c7d-2a1b0e9f8d6c", "Friends"));
            m_CategoryList.Items.Add(NewCategory(WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(label)), "Recycle Bin"));
            m_CategoryList.Width = 160;
            // Without AllowDrop the list raises no DragOver or Drop events.
            m_CategoryList.AllowDrop = true;
            m_CategoryList.SelectionChanged += new SelectionChangedEventHandler(CategoryList_SelectionChanged);
            m_CategoryList.DragOver += new DragEventHandler(CategoryList_DragOver);
            m_CategoryList.DragLeave += new DragEventHandler(CategoryList_DragLeave);
            m_CategoryList.Drop += new DragEventHandler(CategoryList_Drop);
            DockPanel dockPanel = new DockPanel();
            DockPanel.SetDock(m_CategoryList, Dock.Left);
            dockPanel.Children.Add(m_CategoryList);
            dockPanel.Children.Add(new WListViewPanel());
            Content = dockPanel;
            ContentRendered += new EventHandler(MainWindow_ContentRendered);
            Closing += new CancelEventHandler(MainWindow_Closing);
            WSSystem.GetSystem().GetEvent().OnViewModeSwitch += new WSEvent.EventSwitchModeChange(MainWindow_OnViewModeSwitch);
        }

        private static CateItem NewCategory(string id, string name)
        {
            CateItem cate = new CateItem();
            cate.ID = id;
            cate.Name = name;
            return cate;
        }

        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // Selecting the first entry raises SelectionChanged, which starts the All Cards query
            // before any sample card is written.
            m_CategoryList.SelectedIndex = 0;
            if (m_NewDB)
                InsertSampleCards();
        }

        private void InsertSampleCards()
        {
            List<WSCard> cards = new List<WSCard>();
            string[][] samples = new string[][]
            {
                new string[] { "Alice Chen", "Sales Manager", "3", "0", "2026/12/01" },
                new string[] { "Bob Lin", "Engineer", "5", ((int)WCLabelID.WCL_NameCardExchange).ToString(), "2026/12/05" },
                new string[] { "Carol Wu", "Designer", "1", "0", "2026/12/09" }
            };
            foreach (string[] sample in samples)
            {
                WSCard card = new WSCard();
                card.Fields[WCFieldID.WCFID_DefaultTitle] = new WSField(sample[0]);
                card.Fields[WCFieldID.WCFID_ExtType] = new WSField(sample[1]);
                card.Fields[WCFieldID.WCFID_Grade] = new WSField(sample[2]);
                card.Fields[WCFieldID.WCFID_LabelID] = new WSField(sample[3]);
                card.Fields[WCFieldID.WCFID_File12_AddDate] = new WSField(sample[4]);
                cards.Add(card);
            }
            // The third sample card is stored as double-sided; the others keep the default single
            // side.
            cards[2].CardSideType = CARD_SIDE_TYPE.CST_Double;
            // InsertCard gives each card its database id and then raises NotifyCardInserted with
            // the list; these cards have no category, so they belong to the root.
            WSSystem.GetSystem().GetDB().InsertCard(WSSystem.GetSystem().GetCurrProject().DBID, cards);
        }

        private void CategoryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            CateItem cate = m_CategoryList.SelectedItem as CateItem;
            if (cate != null)
                WSSystem.GetSystem().GetGlobalObj().CardCollection.SetCurrentCategory(WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentLabel(), cate);
        }

        private void CategoryList_DragOver(object sender, DragEventArgs e)
        {
            // OriginalSource is the element under the pointer inside a list item, whose
            // DataContext is that item's CateItem; anywhere else the cast gives null and the hover
            // is cleared.
            FrameworkElement over = e.OriginalSource as FrameworkElement;
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(over != null ? over.DataContext as CateItem : null);
        }

        private void CategoryList_DragLeave(object sender, DragEventArgs e)
        {
            WSSystem.GetSystem().GetGlobalObj().CardCollection.SetMouseOverCategory(null);
        }

        private void CategoryList_Drop(object sender, DragEventArgs e)
        {
            WSCardCollection cardCollection = WSSystem.GetSystem().GetGlobalObj().CardCollection;
            CateItem target = cardCollection.GetMouseOverCategory();
            // The drop uses the category remembered from the last DragOver, refuses a root
            // category, and needs the WSCardFormat data that carries the dragged cards.
            if (target != null && !WCSpecCategory.IsRoot(target.ID) && e.Data.GetDataPresent("WSCardFormat"))
                cardCollection.MoveCards((List<WSCard>)e.Data.GetData("WSCardFormat"), target);
            // Cleared after every drop, accepted or not, so a later drag does not start with a
            // stale target.
            cardCollection.SetMouseOverCategory(null);
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            WSSystem.GetSystem().GetEvent().NotifyListViewColumnSave(this);
        }

        // where the program's note view would open
        private void MainWindow_OnViewModeSwitch(object sender, SwitchModeEventArgs e)
        {
            WSCard card = WSSystem.GetSystem().GetGlobalObj().CardCollection.GetCurrentCard();
            if (e.CurrentVM == ViewMode.NoteView && card != null)
            {
                WSField title = card.GetField(WCFieldID.WCFID_DefaultTitle);
                MessageBox.Show(this, title != null ? title.ToString() : "", "Note view");
                // MessageBox.Show blocks until dismissed, after which the view is switched
                // straight back to the list view.
                WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.ListView, EditCmd.NoEditMode);
            }
        }
    }
}
