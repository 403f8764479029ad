/*
 * Assert overloads check a condition and, when it fails, log the given message to the Unity
 * console as an error and then call ThrowException.
 */
using UnityEngine;

public class DebugUtils
{
	public static void ThrowException()
	{
	}

	public static void Assert(bool condition)
	{
		if (!condition)
		{
			ThrowException();
		}
	}

	public static void Assert(bool condition, string errorMessage)
	{
		if (!condition)
		{
			Debug.LogError(errorMessage);
			ThrowException();
		}

	}

	/// <summary>
	/// Unconditional variant that always logs the message and calls ThrowException, for code paths
	/// that should never be reached.
	/// </summary>
	public static void Assert(string errorMessage)
	{
   		Debug.LogError(errorMessage);
		ThrowException();
	}

}
