// Stand-in for the Chartboost ad service's client (namespace ChartboostSDK). There is no ad
// server: one blank interstitial is readied at a time, and showing it prints a line.
using System;

namespace ChartboostSDK
{
	public class CBLocation
	{
		readonly string name;

		CBLocation(string name) { this.name = name; }

		public static readonly CBLocation Default = new CBLocation("Default");

		public override string ToString() => name;
	}

	public static class Chartboost
	{
		static CBLocation ready;

		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;

		public static void cacheInterstitial(CBLocation location) => ready = location;

		public static bool hasInterstitial(CBLocation location) => ready == location;

		/// <summary>Shows the ready interstitial, uses it up, and raises its close as the viewer closes it.</summary>
		public static void showInterstitial(CBLocation location)
		{
			if (ready == location)
			{
				ready = null;
				Console.WriteLine($"ad: interstitial {location} shown");
				didCloseInterstitial?.Invoke(location);
			}
		}

		public static void showMoreApps(CBLocation location) => Console.WriteLine($"ad: more apps {location} shown");
	}
}
