/*
 * Exercises the system layer through the card collection taken from the global object. The tests
 * cover opening a project, switching the current category, selection and current-card tracking,
 * remembered drop moves and view-mode switching. Each test opens a project on its own database
 * path from the TestCards fixture. The collection is read from WSSystem.GetSystem() in every test,
 * so state such as the selection can carry from one test to the next. Events are caught by adding
 * a handler just before the call that raises them and removing it just after.
 */
using System;
using System.Collections.Generic;

using WSBKernel;
using WSBSystem;
using Xunit;

namespace WSAListView.Tests
{
    public class SystemTests : IClassFixture<TestCards>
    {
        private TestCards m_TestCards;
        private WSCardCollection m_Collection = WSSystem.GetSystem().GetGlobalObj().CardCollection;

        public SystemTests(TestCards testCards)
        {
            m_TestCards = testCards;
        }

        private CateItem Root()
        {
            return TestCards.NewCategory(WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WCLabelID.WCL_MyCard)));
        }

        [Fact]
        public void ACurrentCategoryGetsANewQueryWhoseCardsArrive()
        {
            object reloadSender = null;
            // OpenProject is expected to raise OnListViewReload with the system itself as sender
            // and to make the new project the current one.
            WSEvent.EventListViewReload onReload = delegate(object sender, EventArgs e) { reloadSender = sender; };
            WSSystem.GetSystem().GetEvent().OnListViewReload += onReload;
            WSProject project = WSSystem.GetSystem().OpenProject(m_TestCards.NewDBID());
            WSSystem.GetSystem().GetEvent().OnListViewReload -= onReload;
            Assert.Same(WSSystem.GetSystem(), reloadSender);
            Assert.Same(project, WSSystem.GetSystem().GetCurrProject());

            List<WSCard> cards = new List<WSCard>();
            cards.Add(TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "A"));
            cards.Add(TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "B"));
            WSSystem.GetSystem().GetDB().InsertCard(project.DBID, cards);
            // One card is added by hand so the test can see it cleared when the category changes.
            m_Collection.Add(cards[0]);
            Guid oldQueryID = m_Collection.GetQueryID();

            // Two cards were inserted, so two OnGetCard events are awaited. The collection is
            // expected to start a new query id, empty its cards, and tag every event with the new
            // id.
            List<GetCardEventArgs> found = TestCards.GetCards(delegate() { m_Collection.SetCurrentCategory(WCLabelID.WCL_MyCard, Root()); }, 2);
            Assert.NotEqual(oldQueryID, m_Collection.GetQueryID());
            Assert.Empty(m_Collection.CardCollection);
            Assert.Equal(2, found.Count);
            Assert.All(found, delegate(GetCardEventArgs e) { Assert.Equal(m_Collection.GetQueryID(), e.CommandID); });
        }

        [Fact]
        public void TheSelectionAndCurrentCardAreKeptThroughDeletes()
        {
            WSSystem.GetSystem().OpenProject(m_TestCards.NewDBID());
            m_Collection.SetCurrentCategory(WCLabelID.WCL_MyCard, Root());
            WSCard first = new WSCard();
            WSCard second = new WSCard();
            m_Collection.Add(first);
            m_Collection.Add(second);
            List<WSCard> selected = new List<WSCard>(new WSCard[] { first, second });
            // Index 1 makes the second selected card current, and the collection is expected to
            // keep the very list passed in.
            m_Collection.SetSelectCards(selected, 1);
            Assert.Same(selected, m_Collection.GetSelectCards());
            Assert.Same(second, m_Collection.GetCurrentCard());
            Assert.Equal(1, m_Collection.GetCurrentCardIndex());
            // While a sorted view is set, the current card's index is looked up in that order, so
            // second moves to index 0. The view is reset to null so the later steps use the
            // unsorted list.
            m_Collection.SortedCardCollection = new WSCard[] { second, first };
            Assert.Equal(0, m_Collection.GetCurrentCardIndex());
            m_Collection.SortedCardCollection = null;

            // Deleting is expected to remove the card from the collection but to leave the
            // selection list as it was.
            m_Collection.Delete(second);
            Assert.Equal(new WSCard[] { first }, m_Collection.CardCollection);
            Assert.Equal(new WSCard[] { first, second }, m_Collection.GetSelectCards());
        }

        [Fact]
        public void ADropMoveIsRememberedUntilTheCategoryChanges()
        {
            string dbID = m_TestCards.NewDBID();
            WSSystem.GetSystem().OpenProject(dbID);
            List<WSCard> cards = new List<WSCard>();
            cards.Add(TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "A"));
            WSSystem.GetSystem().GetDB().InsertCard(dbID, cards);
            m_Collection.SetCurrentCategory(WCLabelID.WCL_MyCard, Root());
            // A freshly set category is expected to start with no remembered move.
            Assert.Empty(m_Collection.GetMoveCard());

            CateItem friends = TestCards.NewCategory("friends");
            // MoveCards is expected to record the target and the cards until the next category
            // change clears them. Switching to the target then returns the one moved card.
            m_Collection.MoveCards(cards, friends);
            Assert.Same(friends, m_Collection.GetMoveTargetCate());
            Assert.Equal(cards, m_Collection.GetMoveCard());
            Assert.Single(TestCards.GetCards(delegate() { m_Collection.SetCurrentCategory(WCLabelID.WCL_MyCard, friends); }, 1));
            Assert.Empty(m_Collection.GetMoveCard());
        }

        [Fact]
        public void OpeningACardSwitchesToTheNoteView()
        {
            SwitchModeEventArgs switched = null;
            WSEvent.EventSwitchModeChange onSwitch = delegate(object sender, SwitchModeEventArgs e) { switched = e; };
            WSSystem.GetSystem().GetEvent().OnViewModeSwitch += onSwitch;
            // The command is expected to raise OnViewModeSwitch with CurrentVM set to the
            // requested NoteView.
            WSSystem.GetSystem().GetCommand().RunSwitchViewMode(ViewMode.NoteView, EditCmd.NoEditMode);
            WSSystem.GetSystem().GetEvent().OnViewModeSwitch -= onSwitch;
            Assert.Equal(ViewMode.NoteView, switched.CurrentVM);
        }
    }
}
