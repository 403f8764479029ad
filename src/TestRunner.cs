using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the in-game tests: on its first frame it finds every TestScript in the scene and runs their test
/// methods (public, TestMethodState Name(TestMethodState)) one after another: SetUp, then the method, called
/// again each frame until it returns a completed state. A test passes when it completes; it fails when SetUp
/// or the method throws (an NUnit assert), or when it is not complete after MAX_FRAMES_PER_TEST frames.
/// Each result is logged; the counts are kept, and isDone is set once all have run.
/// </summary>
public class TestRunner : MonoBehaviour
{
	protected const int MAX_FRAMES_PER_TEST = 600;

	public int passedCount;
	public int failedCount;
	public bool isDone;

	void Start()
	{
		StartCoroutine(RunAll());
	}

	protected IEnumerator RunAll()
	{
		List<TestScript> scripts = new List<TestScript>();
		foreach (UnityEngine.Object obj in FindObjectsOfType(typeof(TestScript)))
		{
			scripts.Add((TestScript)obj);
		}
		scripts.Sort((a, b) => string.CompareOrdinal(a.GetType().Name, b.GetType().Name));

		foreach (TestScript script in scripts)
		{
			foreach (MethodInfo method in GetTestMethods(script.GetType()))
			{
				yield return StartCoroutine(RunTest(script, method));
			}
		}

		isDone = true;
		Debug.Log(string.Format("Tests done: {0} passed, {1} failed", passedCount, failedCount));
	}

	protected static List<MethodInfo> GetTestMethods(Type type)
	{
		List<MethodInfo> methods = new List<MethodInfo>();
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			ParameterInfo[] parameters = method.GetParameters();
			if (method.ReturnType == typeof(TestMethodState) && parameters.Length == 1 && parameters[0].ParameterType == typeof(TestMethodState))
			{
				methods.Add(method);
			}
		}
		// In the order they are declared.
		methods.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
		return methods;
	}

	protected IEnumerator RunTest(TestScript script, MethodInfo method)
	{
		TestMethodState state = new TestMethodState(script.GetType().Name + "." + method.Name);
		string failure = null;

		try
		{
			script.SetUp();
		}
		catch (Exception e)
		{
			failure = "SetUp: " + e.Message;
		}

		int frames = 0;
		while (failure == null)
		{
			TestMethodState result = null;
			try
			{
				result = (TestMethodState)method.Invoke(script, new object[] { state });
			}
			catch (TargetInvocationException e)
			{
				Exception cause = e.InnerException ?? e;
				failure = cause.GetType().Name + ": " + cause.Message;
				break;
			}

			if (result != null && result.IsComplete)
			{
				break;
			}
			if (++frames >= MAX_FRAMES_PER_TEST)
			{
				failure = "not complete after " + MAX_FRAMES_PER_TEST + " frames";
				break;
			}
			yield return null;
		}

		if (failure == null)
		{
			passedCount++;
			Debug.Log("Test passed: " + state.name);
		}
		else
		{
			failedCount++;
			Debug.LogError("Test FAILED: " + state.name + ": " + failure);
		}
	}
}
