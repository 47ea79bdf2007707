/*
 * Carries a native warning code and its converted text to Warning subscribers.
 */
using System;

namespace NorroZo
{

public class WarningEventArgs : EventArgs
{
	public int warningCode;

	public string warningDescription;

	public WarningEventArgs()
	{
	}
}
}
