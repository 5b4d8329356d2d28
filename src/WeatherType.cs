/*
 * Weather is built from bit flags: each WeatherType is one sky flag, optionally combined with
 * StrongWind, so flag tests work on it directly.
 */
using System;

namespace BRIMELIN
{
	/// <summary>
	/// 天候の要素。WeatherTypeはこの組み合わせで表し、Weather.HasWeatherFlagで判定する。
	/// </summary>
	[Flags]
	public enum WeatherFlags
	{
		Sunny		= 1 << 0,	// 晴れ
		Cloudy		= 1 << 1,	// 曇り
		Rainy		= 1 << 2,	// 雨
		StrongWind	= 1 << 3,	// 強風
	}

	/// <summary>
	/// 天候の種類
	/// </summary>
	public enum WeatherType
	{
		Sunny				= WeatherFlags.Sunny,
		Cloudy				= WeatherFlags.Cloudy,
		Rainy				= WeatherFlags.Rainy,
		/// <summary>
		/// Value 9: Sunny (1) with StrongWind (8).
		/// </summary>
		SunnyStrongWind		= WeatherFlags.Sunny | WeatherFlags.StrongWind,
		CloudyStrongWind	= WeatherFlags.Cloudy | WeatherFlags.StrongWind,
		RainyStrongWind		= WeatherFlags.Rainy | WeatherFlags.StrongWind,
	}
}
