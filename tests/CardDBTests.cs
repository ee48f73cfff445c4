/*
 * Exercises WCCardDB against a fresh database file per test: cards are inserted, queried by
 * category, moved between categories, deleted, and a setting is saved and read back. Queries
 * answer through events, so each one goes through TestCards.GetCards, which waits for OnGetCard
 * events. The Query helper then checks that every event carries that query's own ID and the Append
 * state. The root and Recycle Bin categories both come from the MyCard label.
 */
using System;
using System.Collections.Generic;

using WCSQLDB;
using WSBKernel;
using WSBSystem;
using Xunit;

namespace WSAListView.Tests
{
    public class CardDBTests : IClassFixture<TestCards>
    {
        private TestCards m_TestCards;
        private WCCardDB m_DB = WSSystem.GetSystem().GetDB();
        /// <summary>
        /// GetRoot(WCL_MyCard) is (0 &lt;&lt; 8) | 1 = 1, so this category's ID is "WCSpec_1".
        /// GetRecycle gives (0 &lt;&lt; 8) | 2 = 2, so the bin below is "WCSpec_2".
        /// </summary>
        private CateItem m_Root = TestCards.NewCategory(WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WCLabelID.WCL_MyCard)));
        private CateItem m_Bin = TestCards.NewCategory(WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(WCLabelID.WCL_MyCard)));

        public CardDBTests(TestCards testCards)
        {
            m_TestCards = testCards;
        }

        private List<GetCardEventArgs> Query(string dbID, CateItem category, int expected)
        {
            // A new Guid per call lets the asserts tell this query's events apart from any other
            // query's events.
            Guid queryID = Guid.NewGuid();
            List<GetCardEventArgs> found = TestCards.GetCards(delegate() { m_DB.QueryCard(dbID, category, queryID); }, expected);
            foreach (GetCardEventArgs e in found)
            {
                Assert.Equal(queryID, e.CommandID);
                Assert.Equal(SQLCommandState.Append, e.state);
            }
            return found;
        }

        private List<WSCard> InsertCards(string dbID, int count)
        {
            List<WSCard> cards = new List<WSCard>();
            for (int i = 0; i < count; i++)
            {
                cards.Add(TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "Card " + i));
            }
            m_DB.InsertCard(dbID, cards);
            return cards;
        }

        [Fact]
        public void CardsRoundTripThroughTheDatabase()
        {
            string dbID = m_TestCards.NewDBID();
            m_DB.OpenDB(dbID);
            List<WSCard> inserted = null;
            // The test expects OnCardInserted to hand back the very list passed to InsertCard, not
            // a copy. The handler is removed right after so later inserts do not overwrite the
            // captured list.
            WSEvent.EventCard onInserted = delegate(object sender, CardEventArgs e) { inserted = e.rCardList; };
            WSSystem.GetSystem().GetEvent().OnCardInserted += onInserted;
            List<WSCard> cards = InsertCards(dbID, 3);
            WSSystem.GetSystem().GetEvent().OnCardInserted -= onInserted;
            Assert.Same(cards, inserted);

            List<GetCardEventArgs> found = Query(dbID, m_Root, 3);
            Assert.Equal(3, found.Count);
            // Comparing index 2 with cards[2] relies on the query returning cards in insertion
            // order.
            Assert.Equal(cards[2].CardID, found[2].m_Card.CardID);
            Assert.Equal("Card 2", found[2].m_Card.GetField(WCFieldID.WCFID_DefaultTitle).ToString());

            m_DB.MoveCard(dbID, cards[0], m_Bin);
            Assert.Equal(2, Query(dbID, m_Root, 2).Count);
            found = Query(dbID, m_Bin, 1);
            Assert.Single(found);
            Assert.Equal(cards[0].CardID, found[0].m_Card.CardID);

            Assert.True(m_DB.DeleteCard(dbID, cards[1]).Success);
            Assert.Single(Query(dbID, m_Root, 1));
            // A second delete of the same card is expected to fail because the card is already
            // gone.
            Assert.False(m_DB.DeleteCard(dbID, cards[1]).Success);

            // A key that was never saved is expected to read back as an empty string.
            Assert.Equal("", m_DB.GetSetting(dbID, "ListViewColumn"));
            // 65539 is 0x10003, the WCFID_DefaultTitle field id.
            m_DB.SaveSetting(dbID, "ListViewColumn", "65539,110,0\n");
            Assert.Equal("65539,110,0\n", m_DB.GetSetting(dbID, "ListViewColumn"));
        }

        [Fact]
        public void MoveIntoACategoryLeavesTheBinAndKeepsTheOthers()
        {
            string dbID = m_TestCards.NewDBID();
            m_DB.OpenDB(dbID);
            WSCard card = InsertCards(dbID, 1)[0];
            CateItem friends = TestCards.NewCategory("friends");
            CateItem work = TestCards.NewCategory("work");
            m_DB.MoveCard(dbID, card, m_Bin);
            m_DB.MoveCard(dbID, card, friends);
            m_DB.MoveCard(dbID, card, work);
            // Moving out of the bin into an ordinary category drops the bin. A further ordinary
            // move adds to the list instead of replacing it, and the card still shows under the
            // root.
            Assert.Equal(new CateItem[] { friends, work }, card.Category);
            Assert.Single(Query(dbID, m_Root, 1));
            Assert.Single(Query(dbID, friends, 1));

            // Moving back into the bin replaces every other category, so the work query finds
            // nothing. With an expected count of 0, GetCards does not wait.
            m_DB.MoveCard(dbID, card, m_Bin);
            Assert.Equal(new CateItem[] { m_Bin }, card.Category);
            Assert.Empty(Query(dbID, work, 0));
        }

        [Fact]
        public void AFailedQueryRaisesOneEmptyCard()
        {
            // a database that was never opened has no tables
            List<GetCardEventArgs> found = Query(m_TestCards.NewDBID(), m_Root, 1);
            // A query on a database that was never opened still raises one event. Its m_Card is
            // null, and the helper still sees the Append state.
            Assert.Single(found);
            Assert.Null(found[0].m_Card);
        }
    }
}
