// Stand-in for FairyGUI (the UI toolkit): the widgets (text, label, button, image, loader, graph, group,
// progress bar, list), GoWrapper, and the sound, texture, font and config types.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace FairyGUI
{
	public delegate void ListItemRenderer(int index, GObject item);

	public class GTextField : GObject
	{
		protected string _text = string.Empty;
		Dictionary<string, string> _templateVars;

		public override string text { get => _text; set => _text = value ?? string.Empty; }

		public GTextField SetVar(string name, string value)
		{
			if (_templateVars == null)
				_templateVars = new Dictionary<string, string>();
			_templateVars[name] = value;
			return this;
		}

		public void FlushVars() { }

		/// <summary>The text as shown: {name} and {name=default} replaced once template vars are set.</summary>
		internal string displayText => _templateVars == null ? _text : Regex.Replace(_text, @"\{(\w+)(=([^}]*))?\}", m =>
			_templateVars.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Groups[2].Success ? m.Groups[3].Value : m.Value);

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("text")) text = a.Str("text");
		}
	}

	public class GTextInput : GTextField { }

	public class GImage : GObject
	{
		public float fillAmount = 1;

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("fillAmount")) fillAmount = a.Float("fillAmount", 1);
		}
	}

	/// <summary>Keeps its url: ui:// points to a package item, anything else is a Resources path.</summary>
	public class GLoader : GObject
	{
		public bool autoSize;
		public string url { get; set; }
		public override string icon { get => url; set => url = value; }

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("url") || a.Has("icon")) url = a.Str("url") ?? a.Str("icon");
		}
	}

	public class GGroup : GObject { }

	public class GGraph : GObject
	{
		/// <summary>Hangs the native object (a GoWrapper) under this graph's display object.</summary>
		public void SetNativeObject(DisplayObject obj)
		{
			if (obj != null)
				obj.gameObject.transform.SetParent(displayObject.gameObject.transform, false);
		}
	}

	/// <summary>Holds a GameObject (a Spine animation) inside the UI.</summary>
	public class GoWrapper : DisplayObject
	{
		public bool supportStencil;
		public GameObject wrapTarget { get; private set; }

		public GoWrapper() { _name = "GoWrapper"; }
		public GoWrapper(GameObject go) : this() { SetWrapTarget(go, false); }
		public GoWrapper(GameObject go, bool supportStencil, bool createStencilMask = false) : this()
		{
			this.supportStencil = supportStencil;
			SetWrapTarget(go, false);
		}

		public void SetWrapTarget(GameObject target, bool cloneMaterial = false)
		{
			if (wrapTarget != null && wrapTarget != target)
				wrapTarget.transform.SetParent(null, false);
			wrapTarget = target;
			if (target != null)
				target.transform.SetParent(gameObject.transform, false);
		}

		public void SetScale(float x, float y) { gameObject.transform.localScale = new Vector3(x, y, 1); }

		/// <summary>Destroys the wrapped object too.</summary>
		public void Dispose()
		{
			if (wrapTarget != null)
				UnityEngine.Object.Destroy(wrapTarget);
			wrapTarget = null;
			Destroy();
		}
	}

	public class GLabel : GComponent
	{
		string _title, _icon;

		/// <summary>The title; kept in the child named "title" when there is one (as the editor builds labels).</summary>
		public string title
		{
			get { GObject t = GetChild("title"); return t != null ? t.text : _title; }
			set { _title = value; GObject t = GetChild("title"); if (t != null) t.text = value; }
		}

		public override string text { get => title; set => title = value; }

		public override string icon
		{
			get { GObject t = GetChild("icon"); return t != null ? t.icon : _icon; }
			set { _icon = value; GObject t = GetChild("icon"); if (t != null) t.icon = value; }
		}

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("title") || a.Has("text")) title = a.Str("title") ?? a.Str("text");
			if (a.Has("icon")) icon = a.Str("icon");
		}
	}

	public enum ButtonMode { Common, Check, Radio }

	public class GButton : GLabel
	{
		public ButtonMode mode;
		bool _selected;

		/// <summary>A controller named "button" follows it: page "down" (or 1) when selected, "up" (or 0) when not.</summary>
		public bool selected
		{
			get => _selected;
			set
			{
				_selected = value;
				Controller c = GetController("button");
				if (c != null && c.pageCount > 1)
				{
					int i = c.PageIndex(value ? "down" : "up");
					c.SetSelectedIndex(i >= 0 && i < c.pageCount ? i : value ? 1 : 0);
				}
			}
		}

		/// <summary>What a tap does to the button itself: its sound (UIConfig.buttonSound at GRoot.soundVolume), Check toggles, Radio selects.</summary>
		internal void HandleClick()
		{
			if (UIConfig.buttonSound != null && UIConfig.buttonSound.nativeClip != null && GRoot.inst.soundVolume > 0)
				Debug.Log("[audio] sound " + UIConfig.buttonSound.nativeClip.name);
			if (mode == ButtonMode.Check || (mode == ButtonMode.Radio && !_selected))
				selected = !_selected;
		}

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("mode")) mode = (ButtonMode)Enum.Parse(typeof(ButtonMode), a.Str("mode"), true);
			if (a.Has("selected")) selected = a.Bool("selected", false);
		}
	}

	public class GProgressBar : GComponent
	{
		public double value;

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("value")) value = a.Float("value", 0);
		}
	}

	/// <summary>A list: its children are the items. Nothing is drawn, so a virtual list holds all numItems items.</summary>
	public class GList : GComponent
	{
		public string defaultItem;
		public ListItemRenderer itemRenderer;
		public bool isVirtual { get; private set; }
		int _selectedIndex = -1;
		int _numItems;
		EventListener _onClickItem;
		readonly Dictionary<string, Stack<GObject>> _pool = new Dictionary<string, Stack<GObject>>();

		public EventListener onClickItem => _onClickItem ?? (_onClickItem = new EventListener());

		public void SetVirtual() { isVirtual = true; }

		public int numItems
		{
			get => isVirtual ? _numItems : numChildren;
			set
			{
				_numItems = value;
				while (numChildren > value)
					RemoveChildToPool(GetChildAt(numChildren - 1));
				while (numChildren < value)
					if (AddItemFromPool() == null)
						break;
				if (itemRenderer != null)
					for (int i = 0; i < numChildren; i++)
						itemRenderer(i, GetChildAt(i));
			}
		}

		public GObject AddItemFromPool(string url = null)
		{
			url = url ?? defaultItem;
			if (string.IsNullOrEmpty(url))
			{
				Debug.LogError("FairyGUI: list '" + name + "' has no default item");
				return null;
			}
			GObject obj = _pool.TryGetValue(url, out var stack) && stack.Count > 0 ? stack.Pop() : UIPackage.CreateObjectFromURL(url);
			return obj == null ? null : AddChild(obj);
		}

		public void RemoveChildToPool(GObject child)
		{
			RemoveChild(child);
			string url = child.packageItem != null ? child.packageItem.url : defaultItem;
			if (url == null)
				return;
			if (!_pool.TryGetValue(url, out var stack))
				_pool[url] = stack = new Stack<GObject>();
			stack.Push(child);
		}

		/// <summary>Selects one item (button items show it as selected; Check buttons keep their own state).</summary>
		public int selectedIndex
		{
			get => _selectedIndex;
			set
			{
				_selectedIndex = value;
				for (int i = 0; i < numChildren; i++)
					if (_children[i] is GButton b && b.mode != ButtonMode.Check)
						b.selected = i == value;
			}
		}

		/// <summary>Nothing is drawn, so there is nothing to scroll.</summary>
		public void ScrollToView(int index, bool ani = false, bool setFirst = false) { }

		/// <summary>What a tap on an item does to the list: select it, then onClickItem.</summary>
		internal void HandleItemClick(GObject item)
		{
			selectedIndex = GetChildIndex(item);
			_onClickItem?.Dispatch();
		}

		internal override void ApplyAttributes(UIPackage.Attrs a)
		{
			base.ApplyAttributes(a);
			if (a.Has("item")) defaultItem = a.Str("item");
			if (a.Bool("virtual", false)) SetVirtual();
			if (a.Has("selectedIndex")) selectedIndex = a.Int("selectedIndex", -1);
		}
	}

	public class NAudioClip
	{
		public AudioClip nativeClip;
		public NAudioClip(AudioClip clip) { nativeClip = clip; }
	}

	public class NTexture { }

	public class BaseFont
	{
		public string name;
	}

	public static class FontManager
	{
		static readonly Dictionary<string, BaseFont> _fonts = new Dictionary<string, BaseFont>();

		public static void RegisterFont(BaseFont font, string alias = null)
		{
			_fonts[font.name] = font;
			if (alias != null)
				_fonts[alias] = font;
		}

		public static BaseFont GetFont(string name)
		{
			if (!_fonts.TryGetValue(name, out BaseFont font))
				_fonts[name] = font = new BaseFont { name = name };
			return font;
		}
	}

	public static class UIConfig
	{
		public static NAudioClip buttonSound;
	}
}
