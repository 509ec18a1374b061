/*
 * Supplies the game's current UTC time and time arithmetic on it. ServerTime adds an offset,
 * learned from a server timestamp, to the local clock. When a FreezeGun has pushed a fixed time
 * onto a shared stack, the most recently pushed time is used instead. ValidateClientTime checks a
 * client time against that clock. SportsTimeTicks wraps a DateTime so it is serialized as ticks,
 * and SportsTime counts days, weeks and spans since a fixed epoch.
 */
using Newtonsoft.Json;
using ZendaTro.RandomExtensions;
using ZendaTro.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZendaTro
{
	public class ServerTimeValidationException : Exception
    {
        public ServerTimeValidationException()
        {
        }

        public ServerTimeValidationException(string message)
            : base(message)
        {
        }

        public ServerTimeValidationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
	
	public static class ServerTime
	{
		/// <summary>
		/// Shared by all FreezeGun instances. Nesting pushes and each Dispose pops, so frozen times
		/// must be released in reverse order.
		/// </summary>
		private static readonly Stack<DateTime> overrideTimeStack = new Stack<DateTime>();

		public static long clientTimeOffsetTicks = 0;

        private static DateTime epochTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static DateTime serverTime;

		private static bool useOverride { get { return overrideTimeStack.Count > 0; } }
		private static DateTime overrideTime { get { return overrideTimeStack.Peek(); } }

		/// <summary>
		/// A frozen time is returned as is, without the offset. Otherwise the local clock is
		/// shifted by clientTimeOffsetTicks.
		/// </summary>
		public static long UtcNowTicks { get { return useOverride ? overrideTime.Ticks : DateTime.UtcNow.Ticks + clientTimeOffsetTicks; } }
		public static DateTime UtcNow { get { return new DateTime(UtcNowTicks); } }
		
		public class FreezeGun : IDisposable
		{
			//Freezes time, resumes time on dispose
			public FreezeGun(DateTime time)
			{
				overrideTimeStack.Push(time);
			}
			public void Dispose() { overrideTimeStack.Pop(); }
		}
		
		public static void ValidateClientTime(long ticks, double secondsTolerance)
		{
			long now = ServerTime.UtcNowTicks;
			long absDiff = Math.Abs(ticks - now);
			// The tolerance is converted to ticks: 1000 ms per second times 10,000 ticks per ms,
			// so 5 seconds allows 50,000,000 ticks either way.
			double error = secondsTolerance * 1000 * TimeSpan.TicksPerMillisecond;

			if (absDiff > error)
			{
                throw new ServerTimeValidationException(string.Format("ticks: {0} utc: {1} delta:{2}, tolerance:{3}", ticks, now, absDiff, error));
			}
		}

        public static void ValidateClientTime(DateTime time, double secondsTolerance)
        {
			DateTime now = ServerTime.UtcNow;
			// The same check as the ticks overload, with the difference taken from the DateTime
			// values.
			long absDiff = Math.Abs((time - now).Ticks);
			double error = secondsTolerance * 1000 * TimeSpan.TicksPerMillisecond;

			if (absDiff > error)
			{
                throw new ServerTimeValidationException(string.Format("ticks: {0} utc: {1} delta:{2}, tolerance:{3}", time, now, absDiff, error));
            }
        }

        public static void UpdateServerTime(double unixTime)
        {
			serverTime = epochTime.AddSeconds(unixTime);
			UnityEngine.Debug.Log("ServerTime " + serverTime.ToLongDateString() + " " + serverTime.ToLongTimeString());
			// The offset is server time minus local time, so a local clock 30 s behind gives +30
			// s, which UtcNowTicks adds back.
			clientTimeOffsetTicks = serverTime.Ticks - DateTime.UtcNow.Ticks;
			UnityEngine.Debug.Log("Local Offset secs: " + TimeSpan.FromTicks(clientTimeOffsetTicks).TotalSeconds.ToString());
		}
	}

	[JsonObject(MemberSerialization.OptIn)]
	public struct SportsTimeTicks
	{
		private DateTime dt;

		public SportsTimeTicks(long ticks)
		{
			dt = new DateTime(ticks);
		}

		public SportsTimeTicks(DateTime dt)
		{
			this.dt = dt;
		}

		[JsonProperty]
		private long Ticks { get { return dt.Ticks; } set { dt = new DateTime(value, DateTimeKind.Utc); } }

		[JsonProperty]
		private string utc { get { return dt.ToString(); } }

		public DateTime DateTime { get { return dt; } }

		public static implicit operator long(SportsTimeTicks me)
		{
			return me.Ticks;
		}
		/// <summary>
		/// Greater than
		/// </summary>
		public static bool operator >(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks > b.Ticks;
		}
		/// <summary>
		/// Less than
		/// </summary>
		public static bool operator <(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks < b.Ticks;
		}

		public static bool operator >(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks > b.Ticks;
		}

		public static bool operator <(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks < b.Ticks;
		}

		public static bool operator >=(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks >= b.Ticks;
		}

		public static bool operator <=(DateTime a, SportsTimeTicks b)
		{
			return a.Ticks <= b.Ticks;
		}

		public static bool operator >=(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks >= b.Ticks;
		}

		public static bool operator <=(SportsTimeTicks a, DateTime b)
		{
			return a.Ticks <= b.Ticks;
		}

		
	}
	


	
	
	public static class SportsTime
	{
		//Monday is the beginning of the sport week
		//SportsTime days start on Mondays
		private static DateTime SportsEpoch = new DateTime(2014, 6, 2, 20, 0, 0, DateTimeKind.Utc);
		
		public static int GetSportsWeek()
		{
			var timeSinceEpoch = (ServerTime.UtcNow - SportsEpoch);
			// Whole days are counted and divided by 7, so 13 days after the epoch is week 1.
			return timeSinceEpoch.Days / 7;
		}
		public static int GetSportsDay()
		{
			var timeSinceEpoch = (ServerTime.UtcNow - SportsEpoch);
			return timeSinceEpoch.Days;
		}
		
		//generic time utils
		public static int GetSportsDayBlocks(int blockSize)
		{
			var timeSinceEpoch = (ServerTime.UtcNow - SportsEpoch);
			// Gives the day's position within repeating blocks: 10 days with a blockSize of 3
			// gives 1.
			return timeSinceEpoch.Days % blockSize;
		}
		public static int GetTimeSpansSinceSportsEpoch(DateTime time, TimeSpan span)
		{
			return GetTimeSpansSince(SportsEpoch, time, span);
		}
		
		public static int GetTimeSpansSince(DateTime start, DateTime now, TimeSpan span)
		{
			var difference = now - start;
			
			long spansSinceStart = difference.Ticks / span.Ticks; //This is integer math (no remainders, flooring), fast
		
			// The long quotient is cast to int. A zero-length span makes the division throw.
			return (int) spansSinceStart;	
		}
	
		//find the amount of time left until the end of the current spanNumber, given spanLength. No partial credit is offered, the full span is just used.
		public static TimeSpan GetTimeUntilEndOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			// Measured from start, not from the current time: span 2 of one-day spans gives three
			// days.
			DateTime endOfSpan = GetEndOfSpan(start, spanLength, spanNumber);
			
			return endOfSpan - start;
		}
		
		//get the DateTime of the end of the spanNumber
		public static DateTime GetEndOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			var endOfSpan = new TimeSpan((spanNumber + 1) * spanLength.Ticks);
			
			return start + endOfSpan;
		}
		
		//Get the time of the start of the spanNumber
		public static DateTime GetStartOfSpan(DateTime start, TimeSpan spanLength, int spanNumber)
		{
			// The start of span n is the end of span n-1, so with one-day spans, span 2 starts two
			// days after start.
			return GetEndOfSpan(start, spanLength, spanNumber - 1);
		}
		
		public static bool IsTimeBetween(DateTime time, DateTime startTime, TimeSpan spanLength)
		{
			var endTime = startTime + spanLength;
			// Both ends of the range are inclusive.
			return ((time >= startTime) && (time <= endTime)); 
			
		}
		
		public static bool IsTimeBefore(DateTime time, DateTime startTime)
		{
			return (time < startTime);
		}
		
	}
	
}
