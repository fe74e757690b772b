// Stand-in for FairyGUI (the UI toolkit): GComponent, Controller, GRoot (the stage) and Window.
using System;
using System.Collections.Generic;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI
{
	public class GComponent : GObject
	{
		public List<GObject> _children = new List<GObject>();
		internal List<Controller> _controllers = new List<Controller>();
		internal List<Transition> _transitions = new List<Transition>();
		public bool fairyBatching;

		public int numChildren => _children.Count;

		/// <summary>Called once the children, controllers and transitions of the view exist.</summary>
		public virtual void ConstructFromXML(XML xml) { }

		public GObject AddChild(GObject child) { return AddChildAt(child, _children.Count); }

		public GObject AddChildAt(GObject child, int index)
		{
			if (child.parent == this)
				_children.Remove(child);
			else
				child.parent?.RemoveChild(child);
			child.parent = this;
			// An index past the end is clamped to the end in this stub, where FairyGUI throws for
			// any index outside 0 to numChildren.
			_children.Insert(SortedIndex(child, Math.Min(index, _children.Count)), child);
			return child;
		}

		// children with a sortingOrder stay after all children of a lower order, as on the stage
		int SortedIndex(GObject child, int index)
		{
			int i = _children.Count;
			while (i > 0 && _children[i - 1].sortingOrder > child.sortingOrder)
				i--;
			if (index > i)
				return i;
			while (index > 0 && _children[index - 1].sortingOrder > child.sortingOrder)
				index--;
			return index;
		}

		internal void ChildSortingOrderChanged(GObject child)
		{
			_children.Remove(child);
			_children.Insert(SortedIndex(child, _children.Count), child);
		}

		public GObject RemoveChild(GObject child) { return RemoveChild(child, false); }

		public GObject RemoveChild(GObject child, bool dispose)
		{
			int i = _children.IndexOf(child);
			if (i >= 0)
				RemoveChildAt(i, dispose);
			return child;
		}

		public GObject RemoveChildAt(int index, bool dispose = false)
		{
			GObject child = GetChildAt(index);
			_children.RemoveAt(index);
			child.parent = null;
			if (dispose)
				child.Dispose();
			return child;
		}

		public GObject GetChild(string name)
		{
			foreach (GObject c in _children)
				if (c.name == name)
					return c;
			return null;
		}

		public GObject GetChildAt(int index)
		{
			if (index < 0 || index >= _children.Count)
				throw new Exception("Invalid child index: " + index + ">" + _children.Count);
			return _children[index];
		}

		public int GetChildIndex(GObject child) { return _children.IndexOf(child); }

		public GObject GetChildInGroup(GGroup group, string name)
		{
			foreach (GObject c in _children)
				if (c.group == group && c.name == name)
					return c;
			return null;
		}

		public Controller GetController(string name)
		{
			foreach (Controller c in _controllers)
				if (c.name == name)
					return c;
			return null;
		}

		public Transition GetTransition(string name)
		{
			foreach (Transition t in _transitions)
				if (t.name == name)
					return t;
			return null;
		}

		public override void Dispose()
		{
			if (isDisposed)
				return;
			foreach (Transition t in _transitions)
				t.Stop();
			foreach (GObject c in _children.ToArray())
				c.Dispose();
			base.Dispose();
		}
	}

	public class Controller
	{
		public string name;
		internal List<string> _pageNames = new List<string>();
		int _selectedIndex;

		public int pageCount => _pageNames.Count;

		public int selectedIndex
		{
			get => _selectedIndex;
			set
			{
				if (_selectedIndex != value)
					SetSelectedIndex(value);
			}
		}

		public void SetSelectedIndex(int value)
		{
			if (value < -1 || value >= _pageNames.Count)
				throw new Exception("Invalid selected index " + value + " of controller '" + name + "' (" + _pageNames.Count + " pages)");
			// Only the index changes in this stub, and no event fires; FairyGUI's controller
			// dispatches onChanged when its selection changes.
			_selectedIndex = value;
		}

		public string selectedPage
		{
			get => _selectedIndex >= 0 && _selectedIndex < _pageNames.Count ? _pageNames[_selectedIndex] : null;
			set { int i = _pageNames.IndexOf(value); selectedIndex = i < 0 ? 0 : i; }
		}

		internal int PageIndex(string page)
		{
			int i = _pageNames.IndexOf(page);
			if (i < 0 && int.TryParse(page, out int n))
				i = n;
			return i;
		}
	}

	/// <summary>The stage: a component the size of the screen that holds the shown windows.</summary>
	public class GRoot : GComponent
	{
		static GRoot _inst;
		public static GRoot inst => _inst ?? (_inst = new GRoot());

		public float soundVolume = 1;

		GRoot()
		{
			name = "GRoot";
			SetSize(Screen.width, Screen.height);
		}

		public void ShowWindow(Window win)
		{
			bool added = win.parent != this;
			// This stub only adds the window at the end of the children; unlike FairyGUI's GRoot,
			// it puts no modal layer under a modal window.
			AddChild(win);
			if (added)
				win.OnAddedToStage();
		}

		public void HideWindowImmediately(Window win)
		{
			if (win.parent != this)
				return;
			RemoveChild(win);
			win.OnRemovedFromStage();
		}
	}

	public class Window : GComponent
	{
		protected GComponent _contentPane;
		bool _inited;
		public bool modal;

		public virtual GComponent contentPane
		{
			get => _contentPane;
			set
			{
				if (_contentPane == value)
					return;
				if (_contentPane != null)
					RemoveChild(_contentPane);
				_contentPane = value;
				if (_contentPane != null)
				{
					AddChild(_contentPane);
					SetSize(_contentPane.width, _contentPane.height);
				}
			}
		}

		public bool isShowing => parent != null;

		public void Show() { GRoot.inst.ShowWindow(this); }

		public void Hide()
		{
			if (isShowing)
				DoHideAnimation();
		}

		public void HideImmediately() { GRoot.inst.HideWindowImmediately(this); }

		internal void OnAddedToStage()
		{
			if (!_inited)
			{
				_inited = true;
				OnInit();
			}
			DoShowAnimation();
		}

		internal void OnRemovedFromStage() { OnHide(); }

		protected virtual void OnInit() { }
		protected virtual void OnShown() { }
		protected virtual void OnHide() { }
		protected virtual void DoShowAnimation() { OnShown(); }
		protected virtual void DoHideAnimation() { HideImmediately(); }
	}
}
