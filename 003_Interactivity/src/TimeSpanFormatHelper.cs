/*
 * Formats a TimeSpan as hours:minutes:seconds, rounded to the nearest second, with days folded
 * into the hours; hours are padded to two digits but can grow longer.
 */
using UnityEngine;
using System;

public class TimeSpanFormatHelper
{
	public static string Format(TimeSpan timeSpan)
	{
		int seconds = timeSpan.Seconds;
		int minutes = timeSpan.Minutes;
		int hours = timeSpan.Hours;
		int days = timeSpan.Days;

		// Example: 1 day 23:59:59.600 rounds the seconds to 60, which carries through minutes and
		// hours to 2 days 00:00:00, shown as 48:00:00.
		if(timeSpan.Milliseconds >= 500)
		{
			seconds++;
		}
		
		if(seconds == 60)
		{
			seconds = 0;
			minutes++;
		}
		if(minutes == 60)
		{
			minutes = 0; 
			hours++;
		}

		if(hours == 24)
		{
			hours = 0;
			days++;
		}
		int displayHours = hours + (24 * days);
		
		//format
		string newTime = string.Format("{0}:{1}:{2}",
		                    (displayHours < 10) ?  "0" + displayHours.ToString() : displayHours.ToString(), 
		                    (minutes < 10) ?  "0" + minutes.ToString() : minutes.ToString(),
		                    (seconds < 10) ?  "0" + seconds.ToString() : seconds.ToString());
		return newTime;
	}

}
