/*
 * Runs one line of the player's script against the live scene. It splits the line into a command,
 * a name and the rest, then drives the UI through the objects Scene builds under Canvas. Taps are
 * found by reflection on the active behaviours, posted to EngineLoop and followed by one
 * zero-length frame, while waits hand time to EngineLoop. Problems with a named object are written
 * to the output, not thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The typed commands: wait SECONDS, tap METHOD [WHICH], type NAME TEXT, scroll NAME POSITION,
/// show; lines starting with # are skipped.
/// </summary>
public static class Commands
{
	public static void Execute(string line, TextWriter output)
	{
		// The line is split into at most three parts, so the rest keeps its spaces: "tap
		// ButtonClick (tap to configure)" gives method ButtonClick and which "(tap to configure)".
		string[] words = line.Trim().Split(' ', 3);
		string rest = words.ElementAtOrDefault(2) ?? string.Empty;
		switch (words[0])
		{
			case "":
				break;
			case "wait":
				EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
				break;
			case "tap":
				Tap(words[1], rest, output);
				break;
			case "type":
				InputField field = Find<InputField>(words[1]);
				if (field == null)
				{
					output.WriteLine("type: no active field " + words[1]);
					break;
				}
				// With no text after the name, rest is empty and the field is cleared; the tests
				// use this to blank a field.
				field.text = rest;
				break;
			case "scroll":
				ScrollRect scroll = Find<ScrollRect>(words[1]);
				if (scroll == null)
				{
					output.WriteLine("scroll: no active scroll view " + words[1]);
					break;
				}
				scroll.verticalNormalizedPosition = float.Parse(rest, CultureInfo.InvariantCulture);
				break;
			case "show":
				Show(output);
				break;
			default:
				if (!words[0].StartsWith("#"))
				{
					output.WriteLine("unknown command: " + words[0]);
				}
				break;
		}
	}

	/// <summary>A component of the active object of that name, or null.</summary>
	public static T Find<T>(string name)
	{
		// GameObject.Find skips inactive objects, so a field on a hidden screen gives null here
		// and the command reports that nothing active was found.
		GameObject go = GameObject.Find(name);
		return go == null ? default(T) : go.GetComponent<T>();
	}

	/// <summary>Topmost first: the dialogs and the menu, which are last in drawing order, come before the screens.</summary>
	private static void Tap(string method, string which, TextWriter output)
	{
		MonoBehaviour[] behaviours = GameObject.Find("Canvas").GetComponentsInChildren<MonoBehaviour>().Reverse().ToArray();
		foreach (MonoBehaviour behaviour in behaviours)
		{
			MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
			if (info == null)
			{
				continue;
			}
			ParameterInfo[] parameters = info.GetParameters();
			// A method that takes only PointerEventData, or nothing, is aimed by which. The
			// behaviour's active subtree must hold a Text equal to which or ending in ". " plus
			// which, so "HomeNet" matches the label "1. HomeNet". Methods with other parameters
			// skip this check and take which as their argument.
			if (parameters.All(p => p.ParameterType == typeof(PointerEventData)) && which.Length > 0 && !behaviour.GetComponentsInChildren<Text>().Any(t => t.text == which || t.text.EndsWith(". " + which)))
			{
				continue;
			}
			// which is converted to each other parameter's type, so "true" becomes DisplayMenu's
			// bool; with no which, the parameter's default value is passed.
			object[] arguments = parameters.Select(p => p.ParameterType == typeof(PointerEventData) ? new PointerEventData() : which.Length > 0 ? Convert.ChangeType(which, p.ParameterType, CultureInfo.InvariantCulture) : p.DefaultValue).ToArray();
			// As in Unity, a click is handled within a frame; this one takes no time.
			EngineLoop.Post(() => info.Invoke(behaviour, arguments));
			EngineLoop.Frame(0f);
			// Only the first match in topmost-first order is tapped.
			return;
		}
		output.WriteLine("tap: no active " + method + (which.Length > 0 ? " " + which : string.Empty));
	}

	private static void Show(TextWriter output)
	{
		MasterController master = Find<MasterController>("MasterController");
		output.WriteLine("screen: " + master.m_CurrentScreenState);
		Show(GameObject.Find("Canvas").transform, 0, output);
	}

	private static void Show(Transform transform, int depth, TextWriter output)
	{
		if (!transform.gameObject.activeInHierarchy)
		{
			return;
		}
		Text text = transform.GetComponent<Text>();
		InputField field = transform.GetComponent<InputField>();
		string shown = text != null ? text.text : field != null ? field.text : string.Empty;
		string scale = transform.localScale.x != 1f ? " (scale " + transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture) + ")" : string.Empty;
		output.WriteLine(new string(' ', depth * 2) + transform.gameObject.name + scale + (shown.Length > 0 ? ": " + shown.Replace("\n", "\\n") : string.Empty));
		foreach (Transform child in transform)
		{
			Show(child, depth + 1, output);
		}
	}
}
