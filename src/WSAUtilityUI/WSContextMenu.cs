/*
 * Gives the card list an Open item, which asks for a switch to note view, and a Delete item, which
 * moves the selected cards to the current label's Recycle Bin behind a progress dialog and then
 * takes them out of the shown list.
 */
using System.Windows;
using System.Windows.Controls;

using WSBSystem;
using WSBKernel;
using WSACategory;

namespace WSAUtilityUI
{
    // The card list's right-click menu.
    public class WSContextMenu : ContextMenu
    {
        public WSContextMenu()
        {
            MenuItem openItem = new MenuItem();
            openItem.Header = "Open";
            openItem.Click += new RoutedEventHandler(OpenItem_Click);
            Items.Add(openItem);
            MenuItem deleteItem = new MenuItem();
            deleteItem.Header = "Delete";
            deleteItem.Click += new RoutedEventHandler(DeleteItem_Click);
            Items.Add(deleteItem);
        }

        private void OpenItem_Click(object sender, RoutedEventArgs e)
        {
            WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.NoteView, EditCmd.NoEditMode);
        }

        // moves the selected cards into the current label's Recycle Bin and out of the list
        private void DeleteItem_Click(object sender, RoutedEventArgs e)
        {
            WSCardCollection cardCollection = WSSystem.GetSystem().GetGlobalObj().CardCollection;
            CateItem toDel = new CateItem();
            toDel.ID = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(cardCollection.GetCurrentLabel()));
            toDel.Name = "Recycle Bin";
            ProgressDialog progressDial = new ProgressDialog(cardCollection.GetSelectCards(), toDel);
            progressDial.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // ShowDialog blocks until the dialog has moved every card and closed itself.
            progressDial.ShowDialog();
            foreach (WSCard card in cardCollection.GetSelectCards())
            {
                // Delete removes the card from the shown collection only, not from the selection
                // being iterated, and the card stays in the database inside the bin.
                cardCollection.Delete(card);
            }
        }
    }
}
