/*
 * Unit tests for the kernel's comparers, field-id arithmetic, card indexers and special-category
 * ids, none of which open a database. WSCardSort takes only a direction and is driven by the
 * system's SortField, so each WSCardSort test sets that field first. CompareWSCard is given its
 * field id directly, and CompareIntegers is used as an IComparer<int> on a List<int>.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using WSBKernel;
using WSBSystem;
using Xunit;

namespace WSAListView.Tests
{
    public class KernelTests
    {
        [Fact]
        public void WSCardSortOrdersBySortFieldBothWays()
        {
            WSCard alice = TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "Alice");
            WSCard bob = TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "Bob");
            // This is a setting on the system object, so it stays set for any test that runs
            // afterwards.
            WSSystem.GetSystem().SortField = WCFieldID.WCFID_DefaultTitle;
            ArrayList cards = new ArrayList(new WSCard[] { bob, alice });
            cards.Sort(new WSCardSort(ListSortDirection.Ascending));
            Assert.Equal(new object[] { alice, bob }, cards.ToArray());
            cards.Sort(new WSCardSort(ListSortDirection.Descending));
            Assert.Equal(new object[] { bob, alice }, cards.ToArray());
        }

        [Fact]
        public void WSCardSortOrdersIdsAsNumbers()
        {
            WSCard nine = new WSCard();
            nine.CardID = 9;
            WSCard ten = new WSCard();
            ten.CardID = 10;
            // As numbers, 9 sorts before 10. Compared as text, "10" would come first, so this
            // order shows that ids are compared numerically.
            WSSystem.GetSystem().SortField = WCFieldID.WCFID_ID_UINT64;
            ArrayList cards = new ArrayList(new WSCard[] { ten, nine });
            cards.Sort(new WSCardSort(ListSortDirection.Ascending));
            Assert.Equal(new object[] { nine, ten }, cards.ToArray());
        }

        [Fact]
        public void CompareWSCardPutsACardWithoutTheFieldFirst()
        {
            WSCard zoe = TestCards.NewCard(WCFieldID.WCFID_File16_DefAuthor, "Zoe");
            // This card has a title but no author, and it is expected to sort ahead of both cards
            // that have an author.
            WSCard none = TestCards.NewCard(WCFieldID.WCFID_DefaultTitle, "No author");
            WSCard amy = TestCards.NewCard(WCFieldID.WCFID_File16_DefAuthor, "Amy");
            List<CompareWSCard> cards = new List<CompareWSCard>();
            foreach (WSCard card in new WSCard[] { zoe, none, amy })
            {
                cards.Add(new CompareWSCard(card, WCFieldID.WCFID_File16_DefAuthor));
            }
            cards.Sort();
            Assert.Equal(new WSCard[] { none, amy, zoe }, cards.ConvertAll(delegate(CompareWSCard c) { return c.GetCard(); }));
        }

        [Fact]
        public void CompareIntegersSortsAscending()
        {
            // Including -1 checks that negative values are placed below the positive ones.
            List<int> values = new List<int>(new int[] { 3, -1, 2 });
            values.Sort(new CompareIntegers());
            Assert.Equal(new int[] { -1, 2, 3 }, values);
        }

        [Fact]
        public void FieldIdsGiveTheirCategoryAndSequenceAndCellsReadThem()
        {
            Assert.Equal(WCFieldID.WCFID_NULL, default(WCFieldID));
            // 0x20010 splits into category 0x2 (File) and sequence 0x10 = 16. WCFID_LabelID,
            // 0x10006, has category 1 (Card), not DDB.
            Assert.Equal(WCFieldCateID.WCFCID_File, WSField.GetCateID(WCFieldID.WCFID_File16_DefAuthor));
            Assert.Equal(16, WSField.GetFieldSeq(WCFieldID.WCFID_File16_DefAuthor));
            Assert.NotEqual(WCFieldCateID.WCFCID_DDB, WSField.GetCateID(WCFieldID.WCFID_LabelID));

            // (3 << 16) | 3 = 0x30003 is a DDB field with sequence 3, and the test expects
            // card.Name to be indexed by that sequence.
            WSCard card = TestCards.NewCard((WCFieldID)(((int)WCFieldCateID.WCFCID_DDB << 16) | 3), "Taipei");
            card.Fields[WCFieldID.WCFID_LabelID] = new WSField("2");
            card.CardID = 42;
            Assert.Equal("Taipei", card.Name[3].Name);
            // The int indexer reads fields by id. The text "2" is expected to convert to 2 through
            // ToValue, the ID field is expected to come from CardID, and a field that was never
            // set gives null.
            Assert.Equal(2u, card[(int)WCFieldID.WCFID_LabelID].ToValue());
            Assert.Equal("42", card[(int)WCFieldID.WCFID_ID].ToString());
            Assert.Null(card[(int)WCFieldID.WCFID_Grade]);
        }

        [Fact]
        public void SpecCategoriesAreKnownByTheirIds()
        {
            // For WCL_ShareDirExchange the root is (1 << 8) | 1 = 257, "WCSpec_257", and the bin
            // is 258. The NameCardExchange bin is (2 << 8) | 2 = 514, so the two bins differ.
            string root = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRoot(WCLabelID.WCL_ShareDirExchange));
            string bin = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(WCLabelID.WCL_ShareDirExchange));
            string otherBin = WCSpecCategory.ConvertID2String(WCSpecCategory.GetRecycle(WCLabelID.WCL_NameCardExchange));
            Assert.True(WCSpecCategory.IsRoot(root));
            Assert.False(WCSpecCategory.IsRecycle(root));
            Assert.True(WCSpecCategory.IsRecycle(bin));
            Assert.False(WCSpecCategory.IsRoot(bin));
            Assert.NotEqual(bin, otherBin);
            // This id lacks the "WCSpec_" prefix, so GetKind returns 0 and the id counts as
            // neither root nor bin.
            string user = "3f2b8c4e-5d1a-4e6b-9c7d-2a1b0e9f8d6c";
            Assert.False(WCSpecCategory.IsRoot(user));
            Assert.False(WCSpecCategory.IsRecycle(user));
        }
    }
}
