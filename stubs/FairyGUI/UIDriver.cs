// Stand-in for FairyGUI (the UI toolkit): the driver the player uses in place of a person's taps (not FairyGUI API).
// PATH: the window's component name, then child names, '/'-separated; a number picks a child (list item) by index.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace FairyGUI
{
	public static class UIDriver
	{
		// top-level children of the stage, topmost first
		static List<GObject> TopFirst()
		{
			var list = new List<GObject>(GRoot.inst._children);
			list.Reverse();
			return list;
		}

		static GObject Root(GObject top) { return top is Window w && w.contentPane != null ? w.contentPane : top; }

		/// <summary>The object at PATH, searching the shown windows topmost first; null if none.</summary>
		public static GObject Find(string path)
		{
			string[] parts = path.Trim('/').Split('/');
			foreach (GObject top in TopFirst())
				if (top is Window && Root(top).name == parts[0])
				{
					GObject found = Walk(Root(top), parts, 1);
					if (found != null)
						return found;
				}
			foreach (GObject top in TopFirst())
			{
				GObject found = Root(top).name == parts[0] ? Walk(Root(top), parts, 1) : Walk(Root(top), parts, 0);
				if (found != null)
					return found;
			}
			return null;
		}

		static GObject Walk(GObject obj, string[] parts, int from)
		{
			for (int i = from; i < parts.Length && obj != null; i++)
			{
				GComponent com = obj as GComponent;
				if (com == null)
					return null;
				obj = com.GetChild(parts[i]);
				if (obj == null && int.TryParse(parts[i], out int index) && index >= 0 && index < com.numChildren)
					obj = com.GetChildAt(index);
			}
			return obj;
		}

		/// <summary>Taps the object at PATH: onClick bubbling up to the stage; a Check/Radio
		/// button on the way changes selected first, a list item is selected (the list's onClickItem).</summary>
		public static bool Click(string path)
		{
			GObject target = Find(path);
			if (target == null)
			{
				Debug.Log("UIDriver: click " + path + ": not found");
				return false;
			}
			for (GObject o = target; o != null; o = o.parent)
			{
				if (!o.internalVisible || !o.touchable)
				{
					Debug.Log("UIDriver: click " + path + ": " + (o.name == "" ? "a parent" : o.name) + " is " + (o.internalVisible ? "not touchable" : "hidden"));
					return false;
				}
			}
			for (GObject o = target; o != null; o = o.parent)
			{
				if (o is GButton button)
					button.HandleClick();
				o.onClick.Dispatch();
				if (o.parent is GList list)
					list.HandleItemClick(o);
			}
			return true;
		}

		/// <summary>Types TEXT into the input (or label, text field) at PATH.</summary>
		public static bool Type(string path, string text)
		{
			GObject target = Find(path);
			if (target is GLabel label && label.GetChild("title") is GTextInput)
				target = label.GetChild("title");
			if (target is GTextField field)
			{
				field.text = text;
				return true;
			}
			if (target is GLabel lbl)
			{
				lbl.title = text;
				return true;
			}
			Debug.Log("UIDriver: type " + path + ": " + (target == null ? "not found" : "not a text"));
			return false;
		}

		/// <summary>Every shown top-level object of the stage (windows by their content), topmost first, as an
		/// indented tree: name [Kind(:Class)] "text" ctrl=page ... playing=transition, visible children only.</summary>
		public static string Dump()
		{
			var sb = new StringBuilder();
			foreach (GObject top in TopFirst())
				if (top.internalVisible)
					DumpObject(sb, Root(top), 0, top is Window);
			return sb.ToString();
		}

		static void DumpObject(StringBuilder sb, GObject obj, int depth, bool isWindow)
		{
			sb.Append(' ', depth * 2).Append(obj.name == "" ? "-" : obj.name).Append(" [").Append(isWindow ? "Window" : Kind(obj));
			if (obj.GetType().Namespace != "FairyGUI")
				sb.Append(':').Append(obj.GetType().Name);
			sb.Append(']');
			string text = obj is GTextField tf ? tf.displayText : obj is GLabel lb ? lb.title : null;
			if (!string.IsNullOrEmpty(text))
				sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
			if (obj is GLoader loader && !string.IsNullOrEmpty(loader.url))
				sb.Append(" url=").Append(loader.url);
			if (obj is GProgressBar bar)
				sb.Append(" value=").Append(bar.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			if (obj is GButton button && (button.mode != ButtonMode.Common || button.selected))
				sb.Append(button.selected ? " selected" : " unselected");
			if (obj.grayed)
				sb.Append(" grayed");
			GComponent com = obj as GComponent;
			if (com != null)
				foreach (Controller c in com._controllers)
					sb.Append(' ').Append(c.name).Append('=').Append(string.IsNullOrEmpty(c.selectedPage) ? c.selectedIndex.ToString() : c.selectedPage);
			if (com != null)
				foreach (Transition t in com._transitions)
					if (t.playing)
						sb.Append(" playing=").Append(t.name);
			sb.Append('\n');
			if (com != null)
				foreach (GObject child in com._children)
					if (child.internalVisible)
						DumpObject(sb, child, depth + 1, false);
		}

		static string Kind(GObject obj)
		{
			switch (obj)
			{
				case GButton _: return "Button";
				case GLabel _: return "Label";
				case GProgressBar _: return "ProgressBar";
				case GList _: return "List";
				case GComponent _: return "Component";
				case GTextInput _: return "Input";
				case GTextField _: return "Text";
				case GImage _: return "Image";
				case GLoader _: return "Loader";
				case GGraph _: return "Graph";
				case GGroup _: return "Group";
				default: return "Object";
			}
		}
	}
}
