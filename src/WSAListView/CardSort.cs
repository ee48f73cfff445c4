/*
 * Comparers for ordering cards and integers. WSCardSort applies WSCard's own ordering in a chosen
 * direction, CompareIntegers orders ints, and CompareWSCard orders wrapped cards by the text of
 * one chosen field.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;

using WSBKernel;

public class WSCardSort : IComparer
{
    /// <summary>
    /// Set once at construction; any value other than Ascending sorts descending.
    /// </summary>
    ListSortDirection m_direction;
    public WSCardSort(ListSortDirection direction)
    {
        m_direction = direction;
    }

    #region IComparer members

    public int Compare(object x, object y)
    {
        if (!(x is WSCard) && !(y is WSCard))
        {
            throw new ArgumentException("SortCreatures can only sort WSCard objects.");
        }

        // Descending negates the card comparison, so a result of 3 becomes -3.
        if (m_direction == ListSortDirection.Ascending)
            return ((WSCard)x).CompareTo((WSCard)y);
        else
            return -1 * ((WSCard)x).CompareTo((WSCard)y);
    }
    #endregion
}

public class CompareIntegers : IComparer<int>
{
    public int Compare(int i1, int i2)
    {
        // The sign of the difference gives the order. For example, 2 and 5 give -3, so 2 sorts
        // first.
        return i1 - i2;
    }
}

public class CompareWSCard:IComparable
{
    private WSCard m_Card;

    /// <summary>
    /// The field whose text is compared; the same ID is read from both cards.
    /// </summary>
    private WCFieldID m_FieldID;

    public WSCard GetCard()
    {
        return m_Card;
    }

    public CompareWSCard(WSCard card, WCFieldID fieldID)
    {

        m_Card = card;

        m_FieldID = fieldID;
    }

    public int CompareTo(Object obj)
    {
        CompareWSCard card = obj as CompareWSCard;
        if (card != null)
        {
            string op, cp;
            // A card that lacks the field compares as the empty string, so it sorts before any
            // card with non-empty text in that field.
            if (m_Card.GetField(m_FieldID) != null)
                op = m_Card.GetField(m_FieldID).ToString();
            else
                op = "";

            if (card.m_Card.GetField(m_FieldID) != null)
                cp = card.m_Card.GetField(m_FieldID).ToString();
            else
                cp = "";
            return op.CompareTo(cp);
        }
        else
        {
            // Any other type, including null, is rejected.
            throw new ArgumentException("Object is not a CompareWSCard");
        }
    }

}
