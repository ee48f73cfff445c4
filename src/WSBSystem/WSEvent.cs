/*
 * Defines the event hub through which components announce card fetches, card insertions,
 * collection changes, selection changes, view-mode switches and list view reload or column-save
 * requests. Each Notify method copies its event's delegate into a local before the null check, so
 * a handler removed on another thread between the check and the call cannot cause a null
 * invocation. With no subscribers a Notify call does nothing. The argument classes carry the
 * payloads, while the collection and selection events pass the card straight to handlers instead
 * of wrapping it in EventArgs.
 */
using System;
using System.Collections.Generic;

using WSBKernel;
using WCSQLDB;

namespace WSBSystem
{
    public enum CardCollectionArgActions
    {
        Add,
        Remove
    }

    public class CardEventArgs : EventArgs
    {
        /// <summary>
        /// The list given to NotifyCardInserted, shared by reference with the caller and every
        /// handler.
        /// </summary>
        public List<WSCard> rCardList;

        public CardEventArgs(List<WSCard> cards)
        {
            rCardList = cards;
        }
    }

    public class GetCardEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the queryID passed to NotifyGetCard, so a subscriber can match the card to the
        /// query it belongs to.
        /// </summary>
        public Guid CommandID;
        public WSCard m_Card;
        /// <summary>
        /// The database command state reported along with the card.
        /// </summary>
        public SQLCommandState state;

        public GetCardEventArgs(Guid commandID, WSCard card, SQLCommandState cardState)
        {
            CommandID = commandID;
            m_Card = card;
            state = cardState;
        }
    }

    public class SwitchModeEventArgs : EventArgs
    {
        public ViewMode CurrentVM;

        public SwitchModeEventArgs(ViewMode mode)
        {
            CurrentVM = mode;
        }
    }

    public class WSEvent
    {
        public delegate void EventGetCard(object sender, GetCardEventArgs e);
        public delegate void EventCard(object sender, CardEventArgs e);
        public delegate void EventSwitchModeChange(object sender, SwitchModeEventArgs e);
        public delegate void EventListViewReload(object sender, EventArgs e);
        public delegate void EventListViewColumnSave(object sender, EventArgs e);
        /// <summary>
        /// Unlike the other delegates, this one takes the card and the action as plain parameters.
        /// </summary>
        public delegate void EventCardCollectionChange(object sender, WSCard card, CardCollectionArgActions action);
        public delegate void EventCardSelectedChange(object sender, WSCard card);

        public event EventGetCard OnGetCard;
        public event EventCard OnCardInserted;
        public event EventSwitchModeChange OnViewModeSwitch;
        public event EventListViewReload OnListViewReload;
        public event EventListViewColumnSave OnListViewColumnSave;
        public event EventCardCollectionChange OnCardCollectionChange;
        public event EventCardSelectedChange OnCardSelectedChange;

        public void NotifyGetCard(object sender, Guid queryID, WSCard card, SQLCommandState state)
        {
            EventGetCard handler = OnGetCard;
            if (handler != null)
                handler(sender, new GetCardEventArgs(queryID, card, state));
        }

        public void NotifyCardInserted(object sender, List<WSCard> cards)
        {
            EventCard handler = OnCardInserted;
            if (handler != null)
                handler(sender, new CardEventArgs(cards));
        }

        public void NotifyViewModeSwitch(object sender, ViewMode mode)
        {
            EventSwitchModeChange handler = OnViewModeSwitch;
            if (handler != null)
                handler(sender, new SwitchModeEventArgs(mode));
        }

        /// <summary>
        /// Reload and column save carry no data, so they pass the shared EventArgs.Empty instead of
        /// building new arguments.
        /// </summary>
        public void NotifyListViewReload(object sender)
        {
            EventListViewReload handler = OnListViewReload;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        public void NotifyListViewColumnSave(object sender)
        {
            EventListViewColumnSave handler = OnListViewColumnSave;
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        public void NotifyCardCollectionChange(object sender, WSCard card, CardCollectionArgActions action)
        {
            EventCardCollectionChange handler = OnCardCollectionChange;
            if (handler != null)
                handler(sender, card, action);
        }

        public void NotifyCardSelectedChange(object sender, WSCard card)
        {
            EventCardSelectedChange handler = OnCardSelectedChange;
            if (handler != null)
                handler(sender, card);
        }
    }
}
