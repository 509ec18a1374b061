/*
 * Declares event classes for the event manager, each deriving from its base event type with an
 * empty constructor. Most carry no data and signal by type alone. A few add public fields that the
 * sender fills before raising.
 */
namespace dalnevex.soccer
{
    public class GameStateManagerInitializedEvent : EventManager.BaseEvent
    {
        public GameStateManagerInitializedEvent()
        {
        }
    }

    // Trophy mode zone overlay event types
    public class TrophyCompleteEvent : EventManager.BaseEvent
    {
        public TrophyCompleteEvent()
        {
        }
    }

    public class TrophyRewardsClaimedEvent : EventManager.BaseEvent
    {
        public TrophyRewardsClaimedEvent()
        {
        }
    }

    public class TournamentBeginEvent : EventManager.BaseEvent
    {
        public TournamentBeginEvent()
        {
        }
    }

    // Tournament event types
    public class TournamentCompleteEvent : EventManager.BaseEvent
    {
        /// <summary>
        /// Defaults to false, so a sender must set it for the receiver to see a claimable reward.
        /// </summary>
        public bool CanClaimReward = false;

        public TournamentCompleteEvent()
        {
        }
    }

    public class TournamentRewardsClaimedEvent : EventManager.BaseEvent
    {
        public TournamentRewardsClaimedEvent()
        {
        }
    }

    public class ExitSwapScreenEvent : EventManager.BaseEvent
    {
        /// <summary>
        /// Both fields are plain public members with no defaults set here; PlayerId stays null
        /// unless the sender assigns it.
        /// </summary>
        public string PlayerId;
        public bool Viewed;

        public ExitSwapScreenEvent()
        {
        }
    }

    public class ExitCombineScreenEvent : EventManager.BaseEvent
    {
        public string PlayerId;
        public bool Viewed;

        public ExitCombineScreenEvent()
        {
        }
    }

	public class RefreshCardsEvent : EventManager.BaseEvent
	{
		public RefreshCardsEvent()
		{
		}
	}

	public class ClearNewCardEvent : EventManager.BaseEvent
	{
		/// <summary>
		/// Null unless the sender assigns it before raising the event.
		/// </summary>
		public string TemplateId;

		public ClearNewCardEvent()
		{
		}
	}

    public class PauseCharacterModelDownloadsEvent : EventManager.BaseEvent
    {
        public PauseCharacterModelDownloadsEvent()
        {
        }
    }

    public class ResumeCharacterModelDownloadsEvent : EventManager.BaseEvent
    {
        public ResumeCharacterModelDownloadsEvent()
        {
        }
    }

    public class ReceivedMemoryWarningEvent : EventManager.BaseEvent
    {
        /// <summary>
        /// The payload is left null unless the sender fills it.
        /// </summary>
        public string Data;

        public ReceivedMemoryWarningEvent()
        {
        }
    }

    public class SwrveDeeplinkEvent : EventManager.BaseEvent
    {
        /// <summary>
        /// The deeplink text passed from sender to listeners; null when not set.
        /// </summary>
        public string EventString;

        public SwrveDeeplinkEvent()
        {
        }
    }

    public class ViewCupModeGroupsEvent : EventManager.BaseEvent
    {
        public ViewCupModeGroupsEvent()
        {
        }
    }

	public class SyncCurrencyEvent : EventManager.BaseEvent
	{
		public SyncCurrencyEvent()
		{
		}
	}
}
