// Stand-in for FairyGUI (the UI toolkit): packages, object creation and extension classes.
// View format: UIPackage.AddPackage("fairygui/X") reads Resources/fairygui/X.xml (via Resources.Load<TextAsset>):
// <package name="X">                                     (name used in ui://X/Item; default: the file name)
//   <component name="Item" type="Component|Button|Label|ProgressBar|List|..." ATTRS>   (type default Component)
//     <controller name="c" pages="a,b,c" selected="0"/>  (page names in order, may be empty; selected: index or name)
//     <transition name="t" time="0.3"/>                  (seconds one play lasts; 0 or absent: completes at once)
//     <KIND name="n" ATTRS/>                             (one child per element, in order)
//   </component>
//   <sound name="ui_btn" file="music/ui_btn"/>           (GetItemAssetByURL gives an NAudioClip)
// </package>
// KIND: component button label text input image loader graph group progressbar list, and inside a list
// item (an instance of the list's item URL). A KIND with src="ui://Pkg/Comp" is an instance of that component:
// its class is the extension set for that URL, else the component's type, else the KIND; its ATTRS override the
// component's. A KIND without src may hold controllers, transitions and children, like a component.
// ATTRS (all optional): name x y width height scaleX scaleY pivotX pivotY pivotAsAnchor alpha visible
// touchable grayed sortingOrder userData; group="g" (member of the group child g: GetChildInGroup, visibility);
// gearDisplay="c:page,page" (shown only on those pages of controller c of the same component; name or index);
// text (text, input, label, button); title icon (label, button; also set the child named title / icon);
// mode="Common|Check|Radio" selected (button; a controller named "button" follows selected: up/down);
// url (loader); fillAmount (image); value (progressbar); item="ui://Pkg/Item" virtual selectedIndex (list).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using FairyGUI.Utils;
using UnityEngine;

namespace FairyGUI.Utils
{
	/// <summary>The view element an object was built from (the game reads nothing from it).</summary>
	public class XML
	{
		internal XML() { }
	}
}

namespace FairyGUI
{
	internal class PackageItem
	{
		public UIPackage owner;
		public string name;
		public string type;
		public XElement element;
		public object asset;
		public string url => "ui://" + owner.name + "/" + name;
	}

	public static class UIObjectFactory
	{
		static readonly Dictionary<string, Type> _extensions = new Dictionary<string, Type>();

		/// <summary>Objects made for this URL are of this class (looked up at creation time).</summary>
		public static void SetPackageItemExtension(string url, Type type) { _extensions[url] = type; }

		internal static Type GetExtension(string url) { return _extensions.TryGetValue(url, out Type t) ? t : null; }
	}

	public class UIPackage
	{
		static readonly Dictionary<string, UIPackage> _packages = new Dictionary<string, UIPackage>();
		static readonly Dictionary<string, Type> _kinds = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "component", typeof(GComponent) }, { "button", typeof(GButton) }, { "label", typeof(GLabel) },
			{ "text", typeof(GTextField) }, { "input", typeof(GTextInput) },
			{ "image", typeof(GImage) }, { "loader", typeof(GLoader) }, { "graph", typeof(GGraph) },
			{ "group", typeof(GGroup) }, { "progressbar", typeof(GProgressBar) }, { "list", typeof(GList) },
		};

		public string name { get; private set; }
		string _assetPath;
		readonly Dictionary<string, PackageItem> _items = new Dictionary<string, PackageItem>();

		public static UIPackage AddPackage(string assetPath)
		{
			foreach (UIPackage p in _packages.Values)
				if (p._assetPath == assetPath)
					return p;
			TextAsset asset = Resources.Load<TextAsset>(assetPath);
			if (asset == null)
			{
				Debug.LogError("FairyGUI: Cannot load ui package in '" + assetPath + "'");
				return null;
			}
			XElement root;
			try { root = XDocument.Parse(asset.text.TrimStart('\uFEFF')).Root; }
			catch (System.Xml.XmlException e)
			{
				Debug.LogError("FairyGUI: bad view '" + assetPath + "': " + e.Message);
				return null;
			}
			var pkg = new UIPackage { _assetPath = assetPath };
			pkg.name = (string)root.Attribute("name") ?? System.IO.Path.GetFileName(assetPath);
			foreach (XElement e in root.Elements())
			{
				var item = new PackageItem { owner = pkg, name = (string)e.Attribute("name"), element = e };
				item.type = e.Name.LocalName == "component" ? (string)e.Attribute("type") : e.Name.LocalName;
				if (item.name != null)
					pkg._items[item.name] = item;
			}
			_packages[pkg.name] = pkg;
			return pkg;
		}

		public static UIPackage GetByName(string name) { return _packages.TryGetValue(name, out UIPackage p) ? p : null; }

		public static GObject CreateObject(string pkgName, string resName)
		{
			PackageItem item = GetItem(pkgName, resName);
			return item == null ? null : CreateFromItem(item, null, null);
		}

		public static GObject CreateObjectFromURL(string url) { return CreateObjectFromURL(url, null); }

		public static GObject CreateObjectFromURL(string url, Type userClass)
		{
			PackageItem item = GetItemByURL(url);
			return item == null ? null : CreateFromItem(item, userClass, null);
		}

		public static object GetItemAssetByURL(string url)
		{
			PackageItem item = GetItemByURL(url);
			if (item != null && item.asset == null && item.type == "sound")
				item.asset = new NAudioClip(Resources.Load<AudioClip>((string)item.element.Attribute("file") ?? item.name));
			return item?.asset;
		}

		static PackageItem GetItem(string pkgName, string resName)
		{
			UIPackage pkg = GetByName(pkgName);
			if (pkg == null)
				Debug.LogError("FairyGUI: package not found - " + pkgName);
			else if (pkg._items.TryGetValue(resName, out PackageItem item))
				return item;
			else
				Debug.LogError("FairyGUI: resource not found - " + resName + " in " + pkgName);
			return null;
		}

		static PackageItem GetItemByURL(string url)
		{
			int slash = url != null && url.StartsWith("ui://") ? url.IndexOf('/', 5) : -1;
			if (slash < 0)
			{
				Debug.LogError("FairyGUI: invalid url - " + url);
				return null;
			}
			return GetItem(url.Substring(5, slash - 5), url.Substring(slash + 1));
		}

		static GObject CreateFromItem(PackageItem item, Type userClass, string kind)
		{
			Type t = userClass ?? UIObjectFactory.GetExtension(item.url) ?? KindType(item.type ?? kind) ?? typeof(GComponent);
			var obj = (GObject)Activator.CreateInstance(t);
			obj.packageItem = item;
			obj.name = item.name;
			Construct(obj, item.element);
			return obj;
		}

		static Type KindType(string kind) { return kind != null && _kinds.TryGetValue(kind, out Type t) ? t : null; }

		// children, controllers and transitions first, then groups and gears, the element's attributes, ConstructFromXML
		static void Construct(GObject obj, XElement e)
		{
			if (obj is GComponent com)
			{
				var built = new List<KeyValuePair<GObject, Attrs>>();
				foreach (XElement sub in e.Elements())
				{
					string kind = sub.Name.LocalName;
					if (kind == "controller")
					{
						var c = new Controller { name = (string)sub.Attribute("name") };
						string pages = (string)sub.Attribute("pages");
						if (!string.IsNullOrEmpty(pages))
							foreach (string page in pages.Split(','))
								c._pageNames.Add(page.Trim());
						string sel = (string)sub.Attribute("selected");
						if (sel != null)
							c.SetSelectedIndex(c.PageIndex(sel));
						com._controllers.Add(c);
					}
					else if (kind == "transition")
						com._transitions.Add(new Transition((string)sub.Attribute("name"), new Attrs(sub).Float("time", 0)));
					else
					{
						GObject child = CreateChild(sub, (string)e.Attribute("item"));
						com.AddChild(child);
						built.Add(new KeyValuePair<GObject, Attrs>(child, new Attrs(sub)));
					}
				}
				foreach (var b in built)
				{
					if (b.Value.Has("group"))
						b.Key.group = com.GetChild(b.Value.Str("group")) as GGroup;
					string gear = b.Value.Str("gearDisplay");
					if (gear != null)
					{
						string[] parts = gear.Split(':');
						Controller c = com.GetController(parts[0]);
						if (c == null)
							Debug.LogError("FairyGUI: no controller " + parts[0] + " for gearDisplay of " + b.Key.name);
						else
						{
							b.Key._gearController = c;
							b.Key._gearPages = new HashSet<int>();
							foreach (string page in (parts.Length > 1 ? parts[1] : "").Split(','))
								b.Key._gearPages.Add(c.PageIndex(page.Trim()));
						}
					}
				}
			}
			obj.ApplyAttributes(new Attrs(e));
			if (obj is GComponent com2)
				com2.ConstructFromXML(new XML());
		}

		static GObject CreateChild(XElement sub, string listItemUrl)
		{
			string kind = sub.Name.LocalName;
			string src = (string)sub.Attribute("src") ?? (kind == "item" ? listItemUrl : null);
			if (src != null)
			{
				PackageItem item = GetItemByURL(src);
				if (item != null)
				{
					GObject inst = CreateFromItem(item, null, kind);
					inst.ApplyAttributes(new Attrs(sub));
					return inst;
				}
			}
			Type t = KindType(kind);
			if (t == null)
			{
				if (kind != "item")
					Debug.LogError("FairyGUI: unknown kind <" + kind + "> in a view");
				t = typeof(GComponent);
			}
			var obj = (GObject)Activator.CreateInstance(t);
			Construct(obj, sub);
			return obj;
		}

		internal class Attrs
		{
			readonly XElement _e;
			public Attrs(XElement e) { _e = e; }
			public bool Has(string n) { return _e.Attribute(n) != null; }
			public string Str(string n) { return (string)_e.Attribute(n); }
			public float Float(string n, float def) { string s = Str(n); return s == null ? def : float.Parse(s, CultureInfo.InvariantCulture); }
			public int Int(string n, int def) { string s = Str(n); return s == null ? def : int.Parse(s, CultureInfo.InvariantCulture); }
			public bool Bool(string n, bool def) { string s = Str(n); return s == null ? def : s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase); }
		}
	}
}
