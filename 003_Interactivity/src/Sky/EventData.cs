using UnityEngine;
using ZendaTro;
using System;

namespace Sky {
#region LongLivedEventData
	
	/// <summary>
	/// Base record for server-side events. EventType tells which subclass the record is.
	/// </summary>
	public class LongLivedEventData
	{
		public LongLivedEventType EventType;
	}
	// ===========================================================================================================
	
	public class ThirdPartyRewardEventData: LongLivedEventData
	{
		public string ThirdPartySource;
		public string TeamID;
		
		// Keep the _ in the variable name, we want it serialized out under that name
		public string _id;
		public bool Claimed;
		public RewardData Reward;
		public double Creation;
		public string Type;
		public string _rev;
	}
	
	// ===========================================================================================================
	
	public class ThirdPartyVideoValidationData: LongLivedEventData
	{
		public string ThirdPartySource;
		public string TeamID;
		
		// Keep the _ in the variable name, we want it serialized out under that name
		public string _id;
		/// <summary>
		/// Differs from the reward record only by VideoHash.
		/// </summary>
		public string VideoHash;
		public bool Claimed;
		public RewardData Reward;
		public double Creation;
		public string Type;
		public string _rev;
	}
#endregion	
	
	// ===========================================================================================================
	
	public struct LongLivedEventDeleteData
	{
		/// <summary>
		/// Identifies one stored event by its id and revision for deletion.
		/// </summary>
		public string ID;
		public string Rev;
		public LongLivedEventDeleteData(string id, string rev) {ID = id; Rev = rev;}
	}
}
