/*
 * Converts ETRACKING_STATE values to and from ints and names. Instances hold no native data, so
 * the dispose methods do nothing.
 */
using System;

namespace NorroZo
{

public class TrackingState : IDisposable
{
	public TrackingState()
	{
	}

	private void Destroy()
	{
	}

	private void FreeNative()
	{
	}

	/// <summary>
	/// An int matching no defined member yields ETS_UNKNOWN with outValidState false, telling a
	/// rejected value apart from a real ETS_UNKNOWN.
	/// </summary>
	public static ETRACKING_STATE intToTrackingState(int state, ref bool outValidState)
	{
		if (Enum.IsDefined(typeof(ETRACKING_STATE), state))
		{
			outValidState = true;
			return (ETRACKING_STATE)state;
		}
		outValidState = false;
		return ETRACKING_STATE.ETS_UNKNOWN;
	}

	public static ETRACKING_STATE stringToTrackingState(string state, ref bool outValidState)
	{
		// Enum.IsDefined with a string matches member names exactly and case-sensitively, so
		// "ets_lost" or a numeric string fails; a null state throws ArgumentNullException.
		if (Enum.IsDefined(typeof(ETRACKING_STATE), state))
		{
			outValidState = true;
			return (ETRACKING_STATE)Enum.Parse(typeof(ETRACKING_STATE), state);
		}
		outValidState = false;
		return ETRACKING_STATE.ETS_UNKNOWN;
	}

	public static string trackingStateToString(ETRACKING_STATE state)
	{
		return state.ToString();
	}

	[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
	protected virtual void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.Destroy();
			return;
		}
		this.FreeNative();
	}

	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
