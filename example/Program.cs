using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using UnityEngine;

// The start: does the Unity player's part. dotnet run --project example -- <server host:port>
public static class Program
{
	static readonly Queue<string> s_Lines = new Queue<string>();
	static bool s_InputClosed;

	public static void Main(string[] args)
	{
		string server = args.Length > 0 ? args[0] : "127.0.0.1:8083";
		string[] hostPort = server.Split(':');
		StartScene.Register(hostPort[0], hostPort.Length > 1 ? hostPort[1] : "80");
		Player.LoadScene("loader");
		Thread reader = new Thread(ReadInput);
		reader.IsBackground = true;
		reader.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		double waitUntil = 0;
		while (!Player.QuitRequested)
		{
			double now = clock.Elapsed.TotalSeconds;
			Player.Step((float)(now - last));
			last = now;
			// Host events reach the game once the loader has brought up the start scene.
			while (now >= waitUntil && GameObject.Find("LoadGame") == null)
			{
				string line = NextLine();
				if (line == null)
				{
					break;
				}
				waitUntil = Run(line, now);
			}
			if (s_InputClosed && now >= waitUntil && Pending() == 0)
			{
				break;
			}
			Thread.Sleep(16);
		}
	}

	static double Run(string line, double now)
	{
		string[] words = line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return now;
		}
		Console.WriteLine("> " + line.Trim());
		switch (words[0])
		{
		case "click":
			Click(words.Length > 1 ? line.Trim().Substring(6) : string.Empty);
			break;
		case "type":
			GameObject input = Find(words[1]);
			if (input != null && input.GetComponent<UIInput>() != null)
			{
				input.GetComponent<UIInput>().text = words.Length > 2 ? words[2] : string.Empty;
			}
			break;
		case "send":
			string[] parts = line.Trim().Split(new char[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
			GameObject target = Find(parts[1]);
			if (target == null)
			{
				Console.WriteLine("no object " + parts[1]);
			}
			else if (parts.Length > 3)
			{
				target.SendMessage(parts[2], parts[3]);
			}
			else
			{
				target.SendMessage(parts[2], string.Empty);
			}
			break;
		case "key":
			Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			break;
		case "drag":
			string[] drag = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			GameObject dragged = Find(drag[1]);
			if (dragged == null)
			{
				Console.WriteLine("no object " + drag[1]);
			}
			else
			{
				dragged.SendMessage("OnPress", true);
				dragged.SendMessage("OnDrag", new Vector2(float.Parse(drag[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(drag[3], System.Globalization.CultureInfo.InvariantCulture)));
				dragged.SendMessage("OnPress", false);
			}
			break;
		case "scroll":
			Player.SetAxis("Mouse ScrollWheel", float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
			break;
		case "wait":
			return now + double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
		case "show":
			Show();
			break;
		case "quit":
			Application.Quit();
			break;
		default:
			Console.WriteLine("unknown command " + words[0]);
			break;
		}
		return now;
	}

	// A UIButtonMessage on the object sends its function; any object gets OnClick; otherwise the caption of an OnGUI button.
	static void Click(string name)
	{
		GameObject go = Find(name);
		if (go != null)
		{
			go.SendMessage("OnClick", go);
		}
		else
		{
			GUI.Press(name);
		}
	}

	// A name, a /path, or <name>#<n>: the n-th active object of that name in the order show lists them.
	static GameObject Find(string name)
	{
		int hash = name.LastIndexOf('#');
		int n;
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject root in Player.Roots())
			{
				Collect(root, name.Substring(0, hash), found);
			}
			return n >= 1 && n <= found.Count ? found[n - 1] : null;
		}
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			return go;
		}
		foreach (GameObject candidate in Player.AllObjects())
		{
			if (candidate.name == name && candidate.activeInHierarchy)
			{
				return candidate;
			}
		}
		return null;
	}

	static void Collect(GameObject go, string name, List<GameObject> found)
	{
		if (!go.activeInHierarchy)
		{
			return;
		}
		if (go.name == name)
		{
			found.Add(go);
		}
		for (int i = 0; i < go.transform.GetChildCount(); i++)
		{
			Collect(go.transform.GetChild(i).gameObject, name, found);
		}
	}

	static void Show()
	{
		foreach (GameObject root in Player.Roots())
		{
			Print(root, 0);
		}
		foreach (string drawn in GUI.Drawn)
		{
			Console.WriteLine("gui " + drawn);
		}
		foreach (Camera cam in Camera.allCameras)
		{
			Console.WriteLine("camera " + cam.name + " renders from " + cam.renderedFrom + " turned " + cam.renderedAngles);
		}
	}

	static void Print(GameObject go, int depth)
	{
		if (!go.activeInHierarchy)
		{
			return;
		}
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(go.name);
		UILabel label = go.GetComponent<UILabel>();
		if (label != null)
		{
			sb.Append(" \"").Append(label.text).Append('"');
		}
		UISprite sprite = go.GetComponent<UISprite>();
		if (sprite != null)
		{
			sb.Append(" [").Append(sprite.spriteName).Append(']');
			float angle = go.transform.localEulerAngles.z;
			if (angle != 0f)
			{
				sb.Append(" turned ").Append(angle.ToString("0"));
			}
		}
		GUIText text = go.GetComponent<GUIText>();
		if (text != null)
		{
			sb.Append(" \"").Append(text.text).Append('"');
		}
		Console.WriteLine(sb.ToString());
		for (int i = 0; i < go.transform.GetChildCount(); i++)
		{
			Print(go.transform.GetChild(i).gameObject, depth + 1);
		}
	}

	static void ReadInput()
	{
		string line;
		while ((line = Console.In.ReadLine()) != null)
		{
			lock (s_Lines)
			{
				s_Lines.Enqueue(line);
			}
		}
		s_InputClosed = true;
	}

	static string NextLine()
	{
		lock (s_Lines)
		{
			return s_Lines.Count > 0 ? s_Lines.Dequeue() : null;
		}
	}

	static int Pending()
	{
		lock (s_Lines)
		{
			return s_Lines.Count;
		}
	}
}
