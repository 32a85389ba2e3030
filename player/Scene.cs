/*
 * Builds the whole UI hierarchy in code and then starts it. Every concrete screen, the dialogs,
 * the menu, the overlay and the progress indicator are placed under an inactive Canvas, and their
 * public fields are filled with made-up children by reflection. Only then is the Canvas activated,
 * so each behaviour wakes with its fields already set. Prefab fields point at templates under a
 * separate inactive holder, which never wake themselves. Commands later finds these objects by
 * name.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene, built in code since engine scenes are not written: a Canvas holding the
/// MasterController object, one object per screen, then the dialogs, the menu, the network error
/// overlay and the progress indicator; the list prefabs under an inactive holder outside it.
/// </summary>
public static class Scene
{
	private delegate void UnitySendMessageFunction(string objectName, string method, string message);

	/// <summary>
	/// Kept in a static field so the delegate handed to the native library stays reachable for the
	/// whole run.
	/// </summary>
	private static readonly UnitySendMessageFunction s_UnitySendMessage = EngineLoop.UnitySendMessage;

	/// <summary>
	/// Fields with these names get an InputField instead of a Text.
	/// </summary>
	private static readonly string[] s_InputFields = { "m_AccountId", "m_Password", "m_PasswordConfirm", "m_Rename", "m_SSIDInput", "m_PasswordInput", "m_AccountStateUUID", "m_WiFiSSID", "m_WiFiPassword" };

	[DllImport("IxvaRo")]
	private static extern void SetUnitySendMessage(UnitySendMessageFunction function);

	/// <summary>Builds the scene, hands UnitySendMessage to IxvaRo, then activates it: every Awake, then frames.</summary>
	public static void Load()
	{
		EngineLoop.Reset();
		SetUnitySendMessage(s_UnitySendMessage);
		GameObject prefabs = new GameObject("Prefabs");
		// Inactive holder: templates under it never run Awake or OnEnable, while their clones wake
		// when instantiated.
		prefabs.SetActive(false);
		GameObject canvas = new GameObject("Canvas");
		// Kept inactive while building, so AddComponent does not wake behaviours before Fill has
		// set their fields.
		canvas.SetActive(false);

		GameObject master = Child(canvas.transform, "MasterController", typeof(MasterController));
		master.AddComponent<Animator>().AddClip("ScreenTransition1", "m_AnimationParameter", 0.5f);

		// Every non-abstract ScreenBase subclass in that assembly becomes one object named after
		// its type. These objects are placed before the dialogs, so the dialogs come later in
		// drawing order.
		Type[] screens = typeof(ScreenBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ScreenBase)) && !t.IsAbstract).ToArray();
		foreach (Type screen in screens)
		{
			GameObject go = Child(canvas.transform, screen.Name, screen);
			go.tag = "Screen";
			Fill(go.GetComponent<ScreenBase>(), prefabs.transform);
		}
		Fill(Child(canvas.transform, "ModalPanel", typeof(ModalDialog)).GetComponent<ModalDialog>(), prefabs.transform);
		Fill(Child(canvas.transform, "ModalPanel2", typeof(ModalDialog2)).GetComponent<ModalDialog2>(), prefabs.transform);
		Fill(Child(canvas.transform, "ModalMenu", typeof(ModalMenu)).GetComponent<ModalMenu>(), prefabs.transform);
		GameObject networkError = Child(canvas.transform, "NetworkConnectionError", typeof(ScreenNetworkConnectionError));
		Child(networkError.transform, "NetworkErrorOverlay", typeof(Text)).GetComponent<Text>().text = "No network connection";
		Fill(Child(canvas.transform, "ProgressIndicator", typeof(ProgressIndicator)).GetComponent<ProgressIndicator>(), prefabs.transform);

		// Activation wakes the tree depth first, starting with MasterController as the Canvas's
		// first child.
		canvas.SetActive(true);
	}

	private static GameObject Child(Transform parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		foreach (Type component in components)
		{
			go.AddComponent(component);
		}
		return go;
	}

	/// <summary>Gives each public field a named child carrying what the code reads from it.</summary>
	private static void Fill(MonoBehaviour behaviour, Transform prefabs)
	{
		foreach (FieldInfo field in behaviour.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			Transform parent = behaviour.transform;
			string name = field.Name;
			// Transform fields and m_SystemInfo sit inside a child named after the field plus
			// View, which carries a ScrollRect.
			if (field.FieldType == typeof(Transform) || name == "m_SystemInfo")
			{
				parent = Child(parent, name + "View", typeof(ScrollRect)).transform;
			}
			if (name.EndsWith("Prefab"))
			{
				// A field whose name ends in Prefab gets a template under the holder. If
				// PrefabButton maps the name to a button type, that button is filled in turn;
				// otherwise the template only gets a Label Text.
				GameObject prefab = Child(prefabs, name, typeof(ButtonFeedback));
				Type button = PrefabButton(name);
				if (button == null)
				{
					Child(prefab.transform, "Label", typeof(Text));
				}
				else
				{
					Fill((MonoBehaviour)prefab.AddComponent(button), prefabs);
				}
				field.SetValue(behaviour, prefab);
			}
			else if (field.FieldType == typeof(GameObject) || field.FieldType == typeof(Transform) || field.FieldType == typeof(Text))
			{
				// A Transform field gets a bare object. Other fields get an InputField if listed
				// above, a ScrollRect when the name holds ScrollView (as m_MonthScrollView does),
				// or else a Text. Fields of any other type are left as they are.
				Type[] components = field.FieldType == typeof(Transform) ? new Type[0] : new[] { s_InputFields.Contains(name) ? typeof(InputField) : name.Contains("ScrollView") ? typeof(ScrollRect) : typeof(Text) };
				GameObject go = Child(parent, name, components);
				field.SetValue(behaviour, field.FieldType == typeof(GameObject) ? go : field.FieldType == typeof(Transform) ? go.transform : go.GetComponent<Text>());
			}
		}
	}

	private static Type PrefabButton(string field)
	{
		switch (field)
		{
			case "buttonToyPrefab": return typeof(ButtonToy);
			case "buttonWiFiNetworkPrefab": return typeof(ButtonWiFiNetwork);
			case "buttonWiFiSettingPrefab": return typeof(ButtonWiFiSetting);
			case "buttonPrefab": return typeof(ButtonConvo);
			case "detailButtonPrefab": return typeof(ButtonConvo);
			default: return null;
		}
	}
}
