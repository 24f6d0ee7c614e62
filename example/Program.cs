// The host's part: runs the scene at 25 frames a second of real time and applies the commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using GAF.Core;

public static class Program
{
	/// <summary>
	/// Seconds become whole frames by dividing by this, both in Main and in Run's wait; for
	/// example, wait 2 gives Math.Round(2 / 0.04) = 50 frames.
	/// </summary>
	const float FrameTime = 0.04f;

	public static int Main(string[] args)
	{
		// `--device NAME` plays as another device (another guest), e.g. a second player on this machine.
		if (args.Length == 2 && args[0] == "--device")
			SystemInfo.deviceUniqueIdentifier = args[1];
		SceneBuilder.Build();
		// Commands are read on their own thread and applied between frames on this one.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		// ReadLine blocks until a line comes. End of input marks the collection complete, and Main
		// uses that to stop once any pending wait has run out.
		Thread reader = new Thread(() => {
			string l;
			while ((l = Console.In.ReadLine()) != null)
				lines.Add(l);
			lines.CompleteAdding();
		});
		// A background thread can't keep the process alive when it is still blocked in ReadLine
		// after Main returns.
		reader.IsBackground = true;
		reader.Start();

		// Lines from a piped script are echoed with "> " so the output shows each command above
		// its result. Typed lines already show on the terminal.
		bool echo = Console.IsInputRedirected;
		Stopwatch clock = Stopwatch.StartNew();
		// frame counts the steps taken so far. Commands are held back while frame is below
		// waitUntil.
		long frame = 0, waitUntil = 0;
		while (!Application.QuitRequested)
		{
			string line;
			// TryTake doesn't block, so frames go on with no input. Commands queued together all
			// run before the next frame, unless one of them is a wait.
			while (frame >= waitUntil && !Application.QuitRequested && lines.TryTake(out line))
			{
				line = line.Trim();
				if (echo && line.Length > 0)
					Console.WriteLine("> " + line);
				float seconds;
				// A wait that doesn't parse falls through to Run, which answers with its usage
				// line.
				if (line.StartsWith("wait ") && float.TryParse(line.Substring(5), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					// With frame 100 and "wait 2", waitUntil becomes 150, and the next command
					// runs after 50 more frames.
					waitUntil = frame + (long)Math.Round(seconds / FrameTime);   // the frames go on in real time
					continue;
				}
				// Run's output ends with its own newline. A throwing command prints the exception
				// and the loop goes on.
				try { Console.Write(Run(line)); }
				catch (Exception e) { Console.WriteLine("error: " + e); }
			}
			// After end of input the loop still steps until a pending wait runs out, so a script's
			// final wait is played in full.
			if (Application.QuitRequested || (frame >= waitUntil && lines.IsCompleted))
				break;
			Engine.Step(FrameTime);
			frame++;
			// Frame n is due to end n frame lengths after start. If the loop is behind, ahead is
			// negative and frames run back to back until they catch up.
			long ahead = frame * (long)(FrameTime * 1000) - clock.ElapsedMilliseconds;
			if (ahead > 0)
				Thread.Sleep((int)ahead);
		}
		return 0;
	}

	/// <summary>
	/// Runs one command against the scene and returns what it prints. `wait` here steps the frames at once
	/// (Main waits in real time instead).
	/// </summary>
	public static string Run(string line)
	{
		// The limit of 2 keeps the rest of the line, inner spaces included, as one argument, so
		// labels with spaces can be clicked.
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return string.Empty;
		string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
		// The handler is looked up by name on every command, and each case uses it or the scene.
		GameHandler gh = GameObject.Find("GameHandler").GetComponent<GameHandler>();
		switch (parts[0])
		{
			case "show":
				return Show();
			case "click":
				return Click(arg);
			case "slide":
			{
				string[] a = arg.Split(' ');
				float value;
				// An unknown slider name leaves slider null, which gets the usage answer.
				Slider slider = a[0] == "buyin" ? gh.m_buyInSlider : a[0] == "bet" ? gh.m_betSlider : null;
				if (slider == null || a.Length != 2 || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
					return "usage: slide buyin|bet VALUE\n";
				if (!slider.gameObject.activeInHierarchy)
					return "the " + a[0] + " slider is not on screen\n";
				// The reply reads the value back, so a value outside the slider's range shows up
				// as the value the Slider clamped it to.
				slider.value = value;
				return a[0] + " slider at " + Num(slider.value) + "\n";
			}
			case "type":
				if (!gh.m_chatInputTxtField.gameObject.activeInHierarchy)
					return "the chat field is not on screen\n";
				gh.m_chatInputTxtField.text = arg;
				// Invoking onEndEdit after setting the text acts like submitting the field.
				// SceneBuilder wires this event to GameHandler.SendChatTxt.
				gh.m_chatInputTxtField.onEndEdit.Invoke(arg);
				return string.Empty;
			case "key":
				if (arg != "escape")
					return "usage: key escape\n";
				Engine.PressKey(KeyCode.Escape);
				return string.Empty;
			case "wait":
			{
				float seconds;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					return "usage: wait SECONDS\n";
				// The frames are stepped at once with no sleeping, and stepping stops early if a
				// quit is requested.
				for (int i = 0; i < Math.Round(seconds / FrameTime) && !Application.QuitRequested; i++)
					Engine.Step(FrameTime);
				return string.Empty;
			}
			case "quit":
				Application.Quit();
				return string.Empty;
			default:
				return "commands: show, click LABEL [N], slide buyin|bet VALUE, type TEXT, key escape, wait SECONDS, quit\n";
		}
	}

	// One entry of what is on screen.
	class Item
	{
		/// <summary>
		/// Sprite is null when there is no sprite. Text may come from a child label. Clickable
		/// means the object has a BoxCollider2D.
		/// </summary>
		public GameObject Obj;
		public string Sprite, Text;
		public bool Clickable;
	}

	/// <summary>
	/// Prints one line per item. Alpha and fill appear only when below 1, so a full, opaque item
	/// prints only its name, sprite, text and position.
	/// </summary>
	static string Show()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Item it in OnScreen())
		{
			sb.Append(it.Obj.name);
			if (it.Sprite != null)
				sb.Append("  sprite ").Append(it.Sprite);
			if (!string.IsNullOrEmpty(it.Text))
				sb.Append("  \"").Append(it.Text.Replace("\n", "\\n")).Append('"');
			Vector3 p = it.Obj.transform.position;
			sb.Append("  at (").Append(Num(p.x)).Append(", ").Append(Num(p.y)).Append(')');
			SpriteRenderer sr = it.Obj.GetComponent<SpriteRenderer>();
			if (sr != null && sr.sprite != null && sr.color.a < 1f)
				sb.Append("  alpha ").Append(Num(sr.color.a));
			Image img = it.Obj.GetComponent<Image>();
			if (img != null && img.fillAmount < 1f)
				sb.Append("  fill ").Append(Num(img.fillAmount));
			if (it.Obj.GetComponent<GAFMovieClip>() != null)
				sb.Append("  [anim]");
			if (it.Obj.GetComponent<InputField>() != null)
				sb.Append("  [input]");
			Slider slider = it.Obj.GetComponent<Slider>();
			if (slider != null)
				sb.Append("  [slider ").Append(Num(slider.value)).Append(']');
			if (it.Clickable)
				sb.Append(IsDisabled(it.Obj) ? "  [disabled]" : "  [button]");
			sb.Append('\n');
		}
		return sb.ToString();
	}

	static string Click(string arg)
	{
		string label = arg;
		int n = 1;
		int space = arg.LastIndexOf(' ');
		// "click Fold 2" gives label "Fold" and n 2. A last word that isn't a number sets n to 0
		// in TryParse, so the else puts it back to 1, and the whole argument stays the label.
		if (space > 0 && int.TryParse(arg.Substring(space + 1), out n))
			label = arg.Substring(0, space);
		else
			n = 1;
		int seen = 0;
		foreach (Item it in OnScreen())
		{
			// seen counts only clickable matches on sprite name or text. With n 2, the first match
			// is skipped and the second is clicked.
			if (!it.Clickable || !(Same(it.Sprite, label) || Same(it.Text, label)) || ++seen < n)
				continue;
			// Disabled state is read before the click, so the reply describes the button as it was
			// when clicked.
			string state = IsDisabled(it.Obj) ? " (disabled)" : string.Empty;
			Engine.Click(it.Obj);
			return "clicked " + it.Obj.name + state + "\n";
		}
		return "nothing clickable named " + label + (n > 1 ? " (" + n + ")" : string.Empty) + "\n";
	}

	// Every active object with a sprite, a text, a clip, an input field or a slider, in hierarchy order. A child "Text" label is
	// shown with its parent.
	static List<Item> OnScreen()
	{
		List<Item> items = new List<Item>();
		foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
			Collect(root.transform, items);
		return items;
	}

	static void Collect(Transform t, List<Item> items)
	{
		GameObject go = t.gameObject;
		// An inactive object hides its whole subtree.
		if (!go.activeInHierarchy)
			return;
		// Collects one item and then walks its children depth first, so Show and Click see objects
		// in hierarchy order.
		Item it = new Item { Obj = go, Sprite = SpriteName(go), Text = TextOf(go) };
		Transform label = null;
		// Only an object without text of its own takes the text of an active child named "Text",
		// as AddLabel builds it.
		if (it.Text == null)
		{
			for (int i = 0; i < t.childCount && label == null; i++)
				if (t.GetChild(i).name == "Text" && t.GetChild(i).gameObject.activeInHierarchy && TextOf(t.GetChild(i).gameObject) != null)
					label = t.GetChild(i);
			if (label != null)
				it.Text = TextOf(label.gameObject);
		}
		BoxCollider2D col = go.GetComponent<BoxCollider2D>();
		it.Clickable = col != null;
		// Plain containers are not listed, but their children are still visited.
		if (it.Sprite != null || !string.IsNullOrEmpty(it.Text) || go.GetComponent<GAFMovieClip>() != null
			|| go.GetComponent<InputField>() != null || go.GetComponent<Slider>() != null)
			items.Add(it);
		// The child whose text was taken is skipped, so a label doesn't appear twice.
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i) != label)
				Collect(t.GetChild(i), items);
	}

	static string SpriteName(GameObject go)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite != null)
			return sr.sprite.name;
		Image img = go.GetComponent<Image>();
		if (img != null && img.sprite != null)
			return img.sprite.name;
		return null;
	}

	static string TextOf(GameObject go)
	{
		TextMesh tm = go.GetComponent<TextMesh>();
		if (tm != null)
			return tm.text;
		Text txt = go.GetComponent<Text>();
		if (txt != null)
			return txt.text;
		InputField field = go.GetComponent<InputField>();
		if (field != null)
			return field.text;
		return null;
	}

	static bool IsDisabled(GameObject go)
	{
		ButtonHandler b = go.GetComponent<ButtonHandler>();
		return b != null && b.IsDisabled;
	}

	static bool Same(string a, string label)
	{
		// Newlines become spaces, so a two-line label "All\nIn" matches "click All In", and case
		// is ignored.
		return a != null && string.Equals(a.Replace("\n", " ").Trim(), label, StringComparison.OrdinalIgnoreCase);
	}

	static string Num(float f)
	{
		// Up to two decimals with a dot, so 0.456 prints as 0.46 and 3 as 3.
		return f.ToString("0.##", CultureInfo.InvariantCulture);
	}
}
