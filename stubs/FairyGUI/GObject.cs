// Stand-in for FairyGUI (the UI toolkit): GObject, its events and relations, and the display object behind it.
// Nothing is drawn: objects keep their state, coordinates are real math through the parents.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FairyGUI
{
	public delegate void EventCallback0();
	public delegate void EventCallback1(EventContext context);

	/// <summary>What a listener gets with the event (the game reads nothing from it).</summary>
	public class EventContext { }

	public class EventListener
	{
		readonly List<Delegate> _callbacks = new List<Delegate>();

		public void Add(EventCallback0 callback) { _callbacks.Remove(callback); _callbacks.Add(callback); }
		public void Add(EventCallback1 callback) { _callbacks.Remove(callback); _callbacks.Add(callback); }

		internal void Dispatch()
		{
			var context = new EventContext();
			foreach (Delegate d in _callbacks.ToArray())
			{
				if (d is EventCallback0 c0)
					c0();
				else
					((EventCallback1)d)(context);
			}
		}
	}

	public enum RelationType { Width, Height, Size }

	/// <summary>What stands for the renderer's node: only its GameObject, made on first use.</summary>
	public class DisplayObject
	{
		GameObject _gameObject;
		internal string _name;

		public DisplayObject() { }
		internal DisplayObject(string name) { _name = name; }

		public GameObject gameObject
		{
			get
			{
				if (_gameObject == null)
					_gameObject = new GameObject(string.IsNullOrEmpty(_name) ? "GObject" : _name);
				return _gameObject;
			}
		}

		internal bool created => _gameObject != null;

		internal void Destroy()
		{
			if (_gameObject != null)
				UnityEngine.Object.Destroy(_gameObject);
			_gameObject = null;
		}
	}

	public class GObject
	{
		public string name = string.Empty;
		public bool draggable;
		public Rect? dragBounds;
		internal PackageItem packageItem;
		internal Controller _gearController;
		internal HashSet<int> _gearPages;

		float _x, _y, _z, _width, _height, _scaleX = 1, _scaleY = 1, _pivotX, _pivotY, _alpha = 1;
		bool _pivotAsAnchor, _visible = true, _touchable = true, _grayed;
		int _sortingOrder;
		string _gameObjectName;
		DisplayObject _displayObject;
		List<KeyValuePair<GObject, RelationType>> _relationOwners;
		EventListener _onClick;

		public GComponent parent { get; internal set; }
		public GGroup group { get; set; }
		public string baseUserData { get; set; }
		public bool isDisposed { get; private set; }

		public EventListener onClick => _onClick ?? (_onClick = new EventListener());

		public float x { get => _x; set => SetPosition(value, _y, _z); }
		public float y { get => _y; set => SetPosition(_x, value, _z); }
		public float z { get => _z; set => SetPosition(_x, _y, value); }
		public Vector3 position { get => new Vector3(_x, _y, _z); set => SetPosition(value.x, value.y, value.z); }
		public void SetXY(float xv, float yv) { SetPosition(xv, yv, _z); }

		public void SetPosition(float xv, float yv, float zv)
		{
			_x = xv; _y = yv; _z = zv;
			if (_displayObject != null && _displayObject.created)
				_displayObject.gameObject.transform.localPosition = new Vector3(_x, -_y, _z);
		}

		public float width { get => _width; set => SetSize(value, _height); }
		public float height { get => _height; set => SetSize(_width, value); }

		public void SetSize(float wv, float hv)
		{
			float dw = wv - _width, dh = hv - _height;
			if (dw == 0 && dh == 0)
				return;
			// Negative sizes are kept as given in this stub; FairyGUI raises a size below its
			// minimum, which is 0 by default, up to that minimum.
			_width = wv; _height = hv;
			if (_relationOwners == null)
				return;
			foreach (var r in _relationOwners.ToArray())
			{
				GObject owner = r.Key;
				owner.SetSize(owner.width + (r.Value == RelationType.Height ? 0 : dw),
					owner.height + (r.Value == RelationType.Width ? 0 : dh));
			}
		}

		/// <summary>Keeps this object's size following the target's size changes.</summary>
		public void AddRelation(GObject target, RelationType relationType)
		{
			if (target._relationOwners == null)
				target._relationOwners = new List<KeyValuePair<GObject, RelationType>>();
			target._relationOwners.Add(new KeyValuePair<GObject, RelationType>(this, relationType));
		}

		public void MakeFullScreen() { SetSize(GRoot.inst.width, GRoot.inst.height); }

		public float scaleX { get => _scaleX; set => SetScale(value, _scaleY); }
		public float scaleY { get => _scaleY; set => SetScale(_scaleX, value); }

		public void SetScale(float sx, float sy)
		{
			_scaleX = sx; _scaleY = sy;
			if (_displayObject != null && _displayObject.created)
				_displayObject.gameObject.transform.localScale = new Vector3(_scaleX, _scaleY, 1);
		}

		public float pivotX { get => _pivotX; set => _pivotX = value; }
		public float pivotY { get => _pivotY; set => _pivotY = value; }
		public bool pivotAsAnchor { get => _pivotAsAnchor; set => _pivotAsAnchor = value; }
		public void SetPivot(float px, float py, bool asAnchor = false) { _pivotX = px; _pivotY = py; _pivotAsAnchor = asAnchor; }

		public float alpha { get => _alpha; set => _alpha = value; }
		public bool visible { get => _visible; set => _visible = value; }
		public bool touchable { get => _touchable; set => _touchable = value; }
		public virtual bool grayed { get => _grayed; set => _grayed = value; }

		/// <summary>Shown: visible, its group shown, and the page of its display gear selected.</summary>
		internal bool internalVisible =>
			_visible && (group == null || group.internalVisible)
			&& (_gearController == null || _gearPages.Contains(_gearController.selectedIndex));

		public int sortingOrder
		{
			get => _sortingOrder;
			set
			{
				// A negative order is kept in this stub, where FairyGUI raises it to 0.
				if (_sortingOrder == value)
					return;
				_sortingOrder = value;
				if (parent != null)
					parent.ChildSortingOrderChanged(this);
			}
		}

		public string gameObjectName
		{
			get => _gameObjectName ?? name;
			set
			{
				_gameObjectName = value;
				if (_displayObject != null)
				{
					_displayObject._name = value;
					if (_displayObject.created)
						_displayObject.gameObject.name = value;
				}
			}
		}

		public DisplayObject displayObject
		{
			get
			{
				if (_displayObject == null)
				{
					// The GameObject only exists from the first read of this property; in FairyGUI
					// each object builds its display object when it is constructed.
					_displayObject = new DisplayObject(gameObjectName);
					Transform t = _displayObject.gameObject.transform;
					t.localPosition = new Vector3(_x, -_y, _z);
					t.localScale = new Vector3(_scaleX, _scaleY, 1);
				}
				return _displayObject;
			}
		}

		public virtual string text { get => null; set { } }
		public virtual string icon { get => null; set { } }

		public GComponent asCom => this as GComponent;
		public GButton asButton => this as GButton;
		public GLabel asLabel => this as GLabel;
		public GProgressBar asProgress => this as GProgressBar;
		public GTextField asTextField => this as GTextField;
		public GTextInput asTextInput => this as GTextInput;
		public GLoader asLoader => this as GLoader;
		public GList asList => this as GList;
		public GGraph asGraph => this as GGraph;
		public GGroup asGroup => this as GGroup;
		public GImage asImage => this as GImage;

		// this object's local point -> its parent's space (pivot, scale, position)
		Vector2 LocalToParent(Vector2 pt)
		{
			float px = _pivotX * _width, py = _pivotY * _height;
			float vx = (pt.x - px) * _scaleX, vy = (pt.y - py) * _scaleY;
			float ox = _pivotAsAnchor ? _x - px : _x, oy = _pivotAsAnchor ? _y - py : _y;
			return new Vector2(vx + px + ox, vy + py + oy);
		}

		Vector2 ParentToLocal(Vector2 pt)
		{
			float px = _pivotX * _width, py = _pivotY * _height;
			float ox = _pivotAsAnchor ? _x - px : _x, oy = _pivotAsAnchor ? _y - py : _y;
			float vx = pt.x - ox - px, vy = pt.y - oy - py;
			return new Vector2((_scaleX != 0 ? vx / _scaleX : 0) + px, (_scaleY != 0 ? vy / _scaleY : 0) + py);
		}

		/// <summary>Local point to stage (GRoot) coordinates.</summary>
		public Vector2 LocalToGlobal(Vector2 pt)
		{
			for (GObject o = this; o != null && !(o is GRoot); o = o.parent)
				pt = o.LocalToParent(pt);
			return pt;
		}

		public Vector2 GlobalToLocal(Vector2 pt)
		{
			var chain = new List<GObject>();
			for (GObject o = this; o != null && !(o is GRoot); o = o.parent)
				chain.Add(o);
			for (int i = chain.Count - 1; i >= 0; i--)
				pt = chain[i].ParentToLocal(pt);
			return pt;
		}

		public virtual void Dispose()
		{
			if (isDisposed)
				return;
			isDisposed = true;
			parent?.RemoveChild(this);
			_relationOwners = null;
			_displayObject?.Destroy();
		}

		// Properties from a view element; widgets add their own (see UIPackage.cs for the format).
		internal virtual void ApplyAttributes(UIPackage.Attrs a)
		{
			if (a.Has("name")) name = a.Str("name");
			if (a.Has("x") || a.Has("y")) SetXY(a.Float("x", _x), a.Float("y", _y));
			if (a.Has("width") || a.Has("height")) SetSize(a.Float("width", _width), a.Float("height", _height));
			if (a.Has("scaleX") || a.Has("scaleY")) SetScale(a.Float("scaleX", _scaleX), a.Float("scaleY", _scaleY));
			if (a.Has("pivotX") || a.Has("pivotY")) SetPivot(a.Float("pivotX", _pivotX), a.Float("pivotY", _pivotY), a.Bool("pivotAsAnchor", _pivotAsAnchor));
			if (a.Has("alpha")) alpha = a.Float("alpha", 1);
			if (a.Has("visible")) visible = a.Bool("visible", true);
			if (a.Has("touchable")) touchable = a.Bool("touchable", true);
			if (a.Has("grayed")) grayed = a.Bool("grayed", false);
			if (a.Has("sortingOrder")) sortingOrder = a.Int("sortingOrder", 0);
			if (a.Has("userData")) baseUserData = a.Str("userData");
		}
	}
}
