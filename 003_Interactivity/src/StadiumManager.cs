/*
 * Holds the stadium's current time of day and weather in one lazily created shared instance.
 */
using UnityEngine;

public class StadiumManager {
	public enum TimeOfDay
	{
		Morning, Dusk,
		Count
	}

	private TimeOfDay _TimeOfDay;
	
	public enum Weather
	{
		Clear, LightRain, HeavyRain,
		Count
	};

	private Weather _Weather;

	public StadiumManager() {}

	private static StadiumManager _instance = null;
	public static StadiumManager Instance
	{
		get
		{
			// Created on first access, so until a setter is called the values are the enum
			// defaults, Morning and Clear.
			if(_instance == null)
			{
				_instance = new StadiumManager();
			}
			return _instance;
		}
	}

	public TimeOfDay GetTimeOfDay() {
		return _TimeOfDay; 
	}
	public void SetTimeOfDay(TimeOfDay newTimeOfDay) {
		_TimeOfDay = newTimeOfDay;
	}

	public Weather GetWeater() {
		return _Weather;
	}
	public void SetWeather(Weather newWeather) {
		_Weather = newWeather;
	}
}
