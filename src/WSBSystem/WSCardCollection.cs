/*
 * Holds the list view's shared state: the shown cards, the selection and its current card, the
 * last drag move, the category under a drag, and the current label, category and query id.
 * SetCurrentCategory clears the list and the selection and starts a database query tagged with a
 * new id. Cards reach the list through Add, and GetQueryID lets the caller compare ids. Delete
 * takes a card out of the shown list only.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using WSBKernel;

namespace WSBSystem
{
    public class WSCardCollection
    {
        private ObservableCollection<WSCard> m_CardCollection = new ObservableCollection<WSCard>();
        private List<WSCard> m_SelectCards = new List<WSCard>();
        /// <summary>
        /// Index into m_SelectCards; -1 means no current card.
        /// </summary>
        private int m_CurrentIndex = -1;
        private List<WSCard> m_MoveCards = new List<WSCard>();
        private CateItem m_MoveTargetCate = null;
        /// <summary>
        /// Set while a drag is over the category list and cleared when the drag leaves or drops.
        /// </summary>
        private CateItem m_MouseOverCategory = null;
        private CateItem m_CurrentCategory = null;
        private WCLabelID m_CurrentLabel = WCLabelID.WCL_MyCard;
        private Guid m_QueryID = Guid.Empty;

        // the list's items in the order they are shown
        public IList SortedCardCollection = null;

        public ObservableCollection<WSCard> CardCollection
        {
            get { return m_CardCollection; }
        }

        public Guid GetQueryID()
        {
            return m_QueryID;
        }

        public WCLabelID GetCurrentLabel()
        {
            return m_CurrentLabel;
        }

        public CateItem GetCurrentCategory()
        {
            return m_CurrentCategory;
        }

        // empties the list and queries the category's cards, which arrive through OnGetCard under the new query id
        public void SetCurrentCategory(WCLabelID label, CateItem category)
        {
            m_CurrentLabel = label;
            m_CurrentCategory = category;
            m_CardCollection.Clear();
            m_SelectCards = new List<WSCard>();
            m_CurrentIndex = -1;
            m_MoveCards = new List<WSCard>();
            m_MoveTargetCate = null;
            m_QueryID = Guid.NewGuid();
            // With no project open the list is still emptied, but no query runs and no cards
            // arrive.
            if (WSSystem.GetSystem().GetCurrProject() != null)
                WSSystem.GetSystem().GetDB().QueryCard(WSSystem.GetSystem().GetCurrProject().DBID, category, m_QueryID);
        }

        public CateItem GetMouseOverCategory()
        {
            return m_MouseOverCategory;
        }

        public void SetMouseOverCategory(CateItem category)
        {
            m_MouseOverCategory = category;
        }

        // moves the dropped cards into the category and remembers the move for the list
        public void MoveCards(List<WSCard> cards, CateItem category)
        {
            foreach (WSCard card in cards)
            {
                WSSystem.GetSystem().GetDB().MoveCard(WSSystem.GetSystem().GetCurrProject().DBID, card, category);
            }
            m_MoveTargetCate = category;
            // A copy, so later changes to the caller's list do not change the recorded move.
            m_MoveCards = new List<WSCard>(cards);
        }

        public CateItem GetMoveTargetCate()
        {
            return m_MoveTargetCate;
        }

        public List<WSCard> GetMoveCard()
        {
            return m_MoveCards;
        }

        public List<WSCard> GetSelectCards()
        {
            return m_SelectCards;
        }

        public void SetSelectCards(List<WSCard> cards, int currentIndex)
        {
            // The list is stored as given, not copied.
            m_SelectCards = cards;
            m_CurrentIndex = currentIndex;
        }

        public WSCard GetCurrentCard()
        {
            // Example: a selection of two cards with index 1 gives the second card; index -1 or 2
            // gives null.
            if (m_CurrentIndex >= 0 && m_CurrentIndex < m_SelectCards.Count)
                return m_SelectCards[m_CurrentIndex];
            return null;
        }

        // the current card's place in the list as it is shown
        public int GetCurrentCardIndex()
        {
            // Until SortedCardCollection is set, the position is read from the unsorted
            // collection; with no current card, IndexOf(null) gives -1.
            IList shown = SortedCardCollection != null ? SortedCardCollection : m_CardCollection;
            return shown.IndexOf(GetCurrentCard());
        }

        public void Add(WSCard card)
        {
            m_CardCollection.Add(card);
        }

        public void Delete(WSCard card)
        {
            m_CardCollection.Remove(card);
        }
    }
}
