// Builds a scene the way the Unity editor's saved scene holds it: one object per script, every empty public field
// joined to the scene's one instance of its type, or else to a new child object named after the field.
// Objects wake in the order they are added, as the game's script execution order would have them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class SceneKit
{
	static readonly Assembly game = typeof(Arena).Assembly;

	// The components that each script looks up on its own object (GetComponent<T>() in its code).
	static readonly Dictionary<Type, Type[]> alongside = new Dictionary<Type, Type[]>
	{
		{ typeof(Animator), new[] { typeof(MeshRenderer) } },
		{ typeof(TweenColor), new[] { typeof(MeshRenderer) } },
		{ typeof(ClickerPistol), new[] { typeof(AudioSource), typeof(GoldCollector) } },
		{ typeof(ClickLauncher), new[] { typeof(AudioSource) } },
		{ typeof(ClickCannon), new[] { typeof(AudioSource) } },
		{ typeof(ArenaBackground), new[] { typeof(Animator) } },
		{ typeof(UIAbilityUnlocks), new[] { typeof(AudioSource) } },
		{ typeof(UIAchievement), new[] { typeof(Animator) } },
		{ typeof(UIAlerts), new[] { typeof(Animator) } },
		{ typeof(UIArenaPreview), new[] { typeof(Animator) } },
		{ typeof(UIArtifact), new[] { typeof(Animator), typeof(Button) } },
		{ typeof(UIAugmentsProgress), new[] { typeof(Scrollbar) } },
		{ typeof(UIButtonActivateAll), new[] { typeof(Button) } },
		{ typeof(UIButtonIdleMode), new[] { typeof(Button) } },
		{ typeof(UIButtonRespec), new[] { typeof(Button) } },
		{ typeof(UIButtonWeaponCubes), new[] { typeof(Button) } },
		{ typeof(UICursor), new[] { typeof(RectTransform) } },
		{ typeof(UIHero), new[] { typeof(AudioSource) } },
		{ typeof(UIOverpowered), new[] { typeof(AudioSource) } },
		{ typeof(UIPopUpArtifacts), new[] { typeof(Animator), typeof(Canvas) } },
		{ typeof(UIPopUpYesNo), new[] { typeof(Canvas) } },
		{ typeof(UIPopUpSettings), new[] { typeof(Canvas) } },
		{ typeof(UIPopUpWeaponAugments), new[] { typeof(Animator), typeof(Canvas) } },
		{ typeof(UIProfile), new[] { typeof(Animator) } },
		{ typeof(UISettingsMultiToggle), new[] { typeof(Button) } },
		{ typeof(UISettingsToggle), new[] { typeof(Toggle) } },
		{ typeof(UISkill), new[] { typeof(AudioSource) } },
		{ typeof(UIStats), new[] { typeof(Canvas) } },
		{ typeof(UITimeCubes), new[] { typeof(Button) } },
		{ typeof(UIUpgradeIcon), new[] { typeof(Animator) } },
		{ typeof(UIUpgradeIconList), new[] { typeof(HorizontalLayoutGroupReversed) } },
		{ typeof(UIVolumeSlider), new[] { typeof(Slider) } },
		{ typeof(UIWeaponAugment), new[] { typeof(Animator), typeof(Button) } },
		{ typeof(TimeRiftersAdScreenshotView), new[] { typeof(TweenPosition) } },
	};

	// What the scene sets by hand, by field name: prefab assets with their scripts, templates (inactive in the
	// scene until cloned), array lengths, and what a new prefab needs beyond its scripts (tag, layer, mesh).
	public Dictionary<string, Type[]> prefabs = new Dictionary<string, Type[]>();
	public Dictionary<string, Type> templates = new Dictionary<string, Type>();
	public HashSet<string> hidden = new HashSet<string>();
	public Dictionary<string, int> arrays = new Dictionary<string, int>();
	public Action<string, GameObject> onPrefab = (name, go) => { };

	readonly Dictionary<Type, Component> singles = new Dictionary<Type, Component>();
	readonly List<GameObject> roots = new List<GameObject>();
	readonly List<Component> toWire = new List<Component>();
	readonly GameObject assets;

	public SceneKit()
	{
		// Prefabs are assets: they sit under an inactive object, so they never wake; their clones do.
		assets = new GameObject("Assets");
		assets.SetActive(false);
	}

	// One scene object holding the script TYPE (and what it looks up beside it), the scene's one of that type.
	public Component Add(Type type)
	{
		var go = new GameObject(type.Name);
		go.SetActive(false);
		roots.Add(go);
		return singles[type] = AddTo(go, type);
	}

	public T Add<T>() where T : Component
	{
		return (T)Add(typeof(T));
	}

	public T Get<T>() where T : Component
	{
		return (T)singles[typeof(T)];
	}

	// A child of PARENT holding T, built like the scene's own objects.
	public T Child<T>(Component parent, string name) where T : Component
	{
		return (T)AddTo(NewChild(name, parent.transform), typeof(T));
	}

	public Component AddTo(GameObject go, Type type)
	{
		if (typeof(Graphic).IsAssignableFrom(type) && go.GetComponent<RectTransform>() == null)
			go.AddComponent<RectTransform>();
		Component c = go.GetComponent(type) ?? go.AddComponent(type);
		Type[] extras;
		if (alongside.TryGetValue(type, out extras))
			foreach (Type extra in extras)
				if (go.GetComponent(extra) == null)
					AddTo(go, extra);
		if (type.Assembly == game)
			toWire.Add(c);
		return c;
	}

	static GameObject NewChild(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	// Joins every empty field, then wakes the objects (the engine wakes them in the order they were added).
	public void Wake()
	{
		for (int i = 0; i < toWire.Count; ++i)
			Wire(toWire[i]);
		foreach (GameObject go in roots)
			go.SetActive(true);
	}

	void Wire(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == game; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					continue;
				object value = f.GetValue(c);
				if (value != null && !(value is UnityEngine.Object && (UnityEngine.Object)value == null))
					continue;
				object made = Make(f.FieldType, f.Name, c);
				if (made != null)
					f.SetValue(c, made);
			}
		}
	}

	object Make(Type type, string name, Component owner)
	{
		Type[] prefab;
		if (prefabs.TryGetValue(name, out prefab))
		{
			var asset = NewChild(name, assets.transform);
			foreach (Type t in prefab)
				AddTo(asset, t);
			onPrefab(name, asset);
			return type == typeof(GameObject) ? (object)asset : asset.GetComponent(type);
		}
		Type template;
		if (templates.TryGetValue(name, out template))
		{
			var go = NewChild(name, owner.transform);
			go.SetActive(!hidden.Contains(name));
			return AddTo(go, template).gameObject;
		}
		int length;
		if (type.IsArray && arrays.TryGetValue(name, out length))
		{
			Array items = Array.CreateInstance(type.GetElementType(), length);
			for (int i = 0; i < length; ++i)
				items.SetValue(type.GetElementType() == typeof(Color) ? Color.white : Make(type.GetElementType(), name + i, owner), i);
			return items;
		}
		if (type == typeof(GameObject))
			return NewChild(name, owner.transform);
		if (type == typeof(Transform))
			return NewChild(name, owner.transform).transform;
		if (typeof(Component).IsAssignableFrom(type))
		{
			Component single;
			if (singles.TryGetValue(type, out single))
				return single;
			if (type.IsAbstract)
				return null;
			return AddTo(NewChild(name, owner.transform), type);
		}
		if (type == typeof(AnimationCurve))
			return new AnimationCurve();
		if (typeof(UnityEngine.Object).IsAssignableFrom(type) || type == typeof(Gradient))
		{
			object asset = Activator.CreateInstance(type);
			if (asset is UnityEngine.Object)
				((UnityEngine.Object)asset).name = name;
			return asset;
		}
		if (type == typeof(string))
			return "";
		return null;
	}
}
