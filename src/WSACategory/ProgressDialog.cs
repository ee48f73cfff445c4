/*
 * Moves one card per dispatcher turn at Background priority, so the window can repaint its bar
 * between moves; the bar's Value is both the progress and the index of the next card. Work starts
 * on ContentRendered, once the dialog is visible.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using WSBSystem;
using WSBKernel;

namespace WSACategory
{
    // Moves cards into a category through the card database, one card a step, and closes itself when done.
    public class ProgressDialog : Window
    {
        private List<WSCard> m_Cards;
        private CateItem m_Category;
        private ProgressBar m_ProgressBar = new ProgressBar();

        public ProgressDialog(List<WSCard> cards, CateItem category)
        {
            m_Cards = cards;
            m_Category = category;
            Title = "Moving to " + category.Name;
            Width = 300;
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            m_ProgressBar.Height = 20;
            m_ProgressBar.Margin = new Thickness(10);
            m_ProgressBar.Maximum = cards.Count;
            Content = m_ProgressBar;
            ContentRendered += new EventHandler(ProgressDialog_ContentRendered);
        }

        private void ProgressDialog_ContentRendered(object sender, EventArgs e)
        {
            MoveNextCard();
        }

        private void MoveNextCard()
        {
            // Example: three cards set Maximum to 3; Value goes 0, 1, 2, 3, and at 3 the dialog
            // closes. With no cards it closes on the first call.
            int index = (int)m_ProgressBar.Value;
            if (index < m_Cards.Count)
            {
                WSSystem.GetSystem().GetDB().MoveCard(WSSystem.GetSystem().GetCurrProject().DBID, m_Cards[index], m_Category);
                m_ProgressBar.Value = index + 1;
                Dispatcher.BeginInvoke(new Action(MoveNextCard), DispatcherPriority.Background);
            }
            else
                Close();
        }
    }
}
