/*
 * Carries a native error code and its converted text to Error subscribers.
 */
using System;

namespace NorroZo
{

public class ErrorEventArgs : EventArgs
{
	public int errorCode;

	public string errorDescription;

	public ErrorEventArgs()
	{
	}
}
}
