/*
 * Event types for the post-match flow, all derived from one base event; only the card-selection
 * wait carries data, a card list fixed at construction.
 */
using System.Collections.Generic;
using ZendaTro;

namespace PostMatchFlowEvent
{
    public class PostMatchFlowEvent : EventManager.BaseEvent
    {}

    public class EndPostMatchFlow : PostMatchFlowEvent
    {}

    public class WaitForCardSelection : PostMatchFlowEvent
    {
        public WaitForCardSelection (List<CardProxy> validCards)
        {
            this.validCards = validCards;
        }

        public List<CardProxy> validCards {
            get;
            private set;
        }
    }

    public class WaitForGeneralRewards : PostMatchFlowEvent
    {}
}
