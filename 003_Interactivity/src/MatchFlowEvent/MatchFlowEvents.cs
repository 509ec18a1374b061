using UnityEngine;
using System.Collections.Generic;

namespace MatchFlowEvent
{
	/// <summary>
	/// Common base so listeners can handle any match flow event.
	/// </summary>
	public class MatchFlowEvent : EventManager.BaseEvent {
		// base class currently has no extra fields
	}

	public class EndMatch : MatchFlowEvent {
		// currently has no extra fields
	}

	public class WaitForCardSelection : MatchFlowEvent {
		/// <summary>
		/// The list is kept as passed, not copied.
		/// </summary>
		public WaitForCardSelection(List<CardProxy> _validCards) {
			validCards = _validCards;
		}

		public List<CardProxy> validCards {get; private set;}
	}
}
