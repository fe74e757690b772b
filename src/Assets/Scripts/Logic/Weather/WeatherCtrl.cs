/*
 * Holds at most one active weather and forwards ticks, resets and game start and over events to
 * it, doing nothing while none is set.
 */
using PelbeRio;
using UnityEngine;

public class WeatherCtrl
{
    WeatherBase _weather;

    public void ResetWeather(WeatherType weather)
    {
        if (_weather != null)
        {
            // Asking for the current type keeps the existing instance unchanged; a different type
            // cleans up the old one before replacing it.
            if (_weather._type != weather)
            {
                _weather.CleanUp();
                _weather = WeatherBase.GetWeather(weather);
            }
        }
        else
        {
            _weather = WeatherBase.GetWeather(weather);
        }
    }

    public void Process()
    {
        if (_weather != null)
        {
            _weather.Process();
        }
    }

    public void ResetData()
    {
        if (_weather != null)
        {
            _weather.ResetData();
        }
    }

    public void DealGameStart()
    {
        if (_weather != null)
        {
            _weather.OnGameStart();
        }
    }

    public void DealGameOver()
    {
        if (_weather != null)
        {
            _weather.OnGameOver();
        }
    }

    public bool MonsterRunAble()
    {
        return _weather == null || !_weather._stopMonsterRun;
    }
}
