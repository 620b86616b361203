using UnityEngine;

namespace ChartboostSDK
{
	/**
	 * The different error types that can occur when attempting to process a click
	 */
	public enum CBClickError
	{
		/// <summary>
		/// Implicit values run from 0 in this order, so reordering changes their numbers.
		/// </summary>
		UriInvalid,			// Cannot open uri, because it is invalid.
		UriUnrecognized,	// Cannot open uri, because protocol is not iTunes nor Browser.
		AgeGateFailure,		// Age gate failed.
		Internal,			// Internal error. There may be something wrong with your code. (If you are a publisher only)
	}

	/**
	 * The different levelTypes to track for level start and end
	 */
	public enum CBLevelType
	{
		/// <summary>
		/// Numbering starts at 1, so default(CBLevelType), which is 0, matches no member.
		/// </summary>
		HIGHEST_LEVEL_REACHED = 1,	// An attribute for games with a clear linear level progression
		CURRENT_AREA = 2,			// An attribute for games divided into discrete episodes
		CHARACTER_LEVEL = 3,		// An attribute for games with a stat-based leveling system
		OTHER_SEQUENTIAL = 4,		// A user-defined type, sequential in nature
		OTHER_NONSEQUENTIAL = 5		// A user-defined type, nonsequential in nature
	}
	
	/**
	 * The different behaviors for the status bar on Android Honeycomb+
	 */
	public enum CBStatusBarBehavior
	{
		/// <summary>
		/// Implicit values 0, 1 and 2 in declaration order.
		/// </summary>
		Ignore,
		RespectButtons,
		Respect
	}
}
