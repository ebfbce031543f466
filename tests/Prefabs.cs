using System;
using System.Reflection;
using UnityEngine;

// Builds the objects a prefab would hold (prefabs are engine scenes and are not shipped) and hands them to Resources:
// the screen component, and for each Inspector field it leaves unset a child of that name holding that widget.
public static class Prefabs
{
	public static T Add<T>(string path) where T : Component
	{
		T screen = Build<T>(typeof(T).Name);
		Resources.AddPrefab(path, screen.gameObject);
		return screen;
	}

	// An inactive object (so no script wakes before it is cloned) with its widgets wired.
	public static T Build<T>(string name) where T : Component
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		T screen = root.AddComponent<T>();
		Wire(screen);
		return screen;
	}

	public static void Wire(Component screen)
	{
		foreach (FieldInfo field in screen.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
		{
			bool inspector = (field.IsPublic && !field.IsDefined(typeof(HideInInspector), true)) || field.IsDefined(typeof(SerializeField), true);
			if (!inspector || field.GetValue(screen) != null)
			{
				continue;
			}
			if (field.FieldType == typeof(GameObject))
			{
				field.SetValue(screen, GameHost.Child(screen.gameObject, field.Name));
			}
			else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && field.FieldType != typeof(Transform)
				&& field.FieldType != screen.GetType())
			{
				field.SetValue(screen, GameHost.Child(screen.gameObject, field.Name).AddComponent(field.FieldType));
			}
		}
	}
}
