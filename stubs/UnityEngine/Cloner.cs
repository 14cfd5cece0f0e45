// Stand-in for the engine's object copying behind Object.Instantiate: written from the game's calls.
// A GameObject (or a component's GameObject) is copied with its children and every component; each
// component is made with its own constructor (so unserialized fields keep their defaults), then its
// serialized fields are copied: public or [SerializeField] fields of game classes (not
// [NonSerialized]), every field of engine components. Values: references to objects inside the copied
// hierarchy point to their copies, other engine objects are shared, arrays and lists are copied item
// by item, [Serializable] game classes and engine data are copied deeply; anything else keeps the
// copy's default. Other objects (materials, assets) are copied member by member.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags All = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Instantiate(Object original)
        {
            Component comp = original as Component;
            GameObject src = comp != null ? comp.gameObject : original as GameObject;
            if (src == null) return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(src, null, map, pairs);
            root.name = src.name + "(Clone)";
            root.transform.localPosition = src.transform.position;
            root.transform.localRotation = src.transform.rotation;
            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            if (root.activeInScene) EngineHost.ActivateTree(root);
            return comp != null ? (Object)map[comp] : root;
        }

        // The objects and components, without messages; fields are copied afterwards.
        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.layer = src.layer;
            go.tag = src.tag;
            go.isStatic = src.isStatic;
            go.hideFlags = src.hideFlags;
            go.SetActiveRaw(src.activeSelf);
            if (parent != null) go.transform.SetParentRaw(parent);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.gameObject = go;
                go.components.Add(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in src.transform.children.ToArray())
                CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            Behaviour b = src as Behaviour;
            if (b != null) ((Behaviour)dst).SetEnabledRaw(b.enabled);
            CopySerialized(src, dst, src.GetType(), map, 0);
        }

        static void CopySerialized(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                object v;
                if (TryCopy(f.GetValue(src), IsEngine(f.DeclaringType), map, depth, out v)) f.SetValue(dst, v);
            }
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                bool engine = IsEngine(t);
                foreach (FieldInfo f in t.GetFields(All))
                {
                    if (f.IsNotSerialized || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (engine || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            fields = list.ToArray();
            fieldCache[type] = fields;
            return fields;
        }

        static bool IsEngine(Type t) { return t.Assembly == typeof(Object).Assembly; }

        // A game class: not from the engine, the framework or the script runtimes.
        static bool IsGame(Type t)
        {
            string a = t.Assembly.GetName().Name;
            return !IsEngine(t) && !a.StartsWith("System") && !a.StartsWith("Microsoft") && !a.StartsWith("Boo")
                && !a.StartsWith("UnityScript") && a != "mscorlib" && a != "netstandard";
        }

        // The copy's value for v, or false when the field is not serialized (the copy keeps its own).
        static bool TryCopy(object v, bool engineOwned, Dictionary<object, object> map, int depth, out object r)
        {
            r = v;
            // A null value stays null here, also in a field of a [Serializable] game class;
            // Unity's serializer has no null for such fields and gives the copy a new default
            // instance.
            if (v == null) return true;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                object mapped;
                if (map.TryGetValue(o, out mapped)) r = mapped;
                return true;
            }
            // The copy is built from the value's own runtime type, so a field declared as a base
            // class that holds a subclass keeps the subclass here; Unity's serializer (without
            // SerializeReference) copies such a field as its declared type.
            Type t = v.GetType();
            if (t.IsValueType || v is string) return true;
            r = null;
            if (depth > 8 || v is Delegate || v is YieldInstruction) return false;
            Array arr = v as Array;
            if (arr != null)
            {
                if (arr.Rank != 1) return false;
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    object e;
                    if (!TryCopy(arr.GetValue(i), engineOwned, map, depth + 1, out e)) return false;
                    copy.SetValue(e, i);
                }
                r = copy;
                return true;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                {
                    object e;
                    if (!TryCopy(item, engineOwned, map, depth + 1, out e)) return false;
                    copy.Add(e);
                }
                r = copy;
                return true;
            }
            if (IsEngine(t))
            {
                if (v is TrackedReference && !engineOwned) return false;
                object copy = memberwiseClone.Invoke(v, null);
                for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                    foreach (FieldInfo f in bt.GetFields(All))
                    {
                        object e;
                        if (!f.IsLiteral && TryCopy(f.GetValue(v), true, map, depth + 1, out e)) f.SetValue(copy, e);
                    }
                r = copy;
                return true;
            }
            if (t.IsSerializable && IsGame(t))
            {
                object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
                CopySerialized(v, copy, t, map, depth + 1);
                r = copy;
                return true;
            }
            return false;
        }

        // Materials, assets, data objects: a member-by-member copy named "(Clone)".
        static Object CloneAsset(Object original)
        {
            Object copy = original.ShallowCopy();
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            for (Type t = original.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                {
                    object v;
                    // Every instance field not marked [NonSerialized] is copied here, private game
                    // fields without [SerializeField] included, while Unity copies only the
                    // serialized fields of a game ScriptableObject.
                    if (!f.IsLiteral && !f.IsNotSerialized && TryCopy(f.GetValue(original), true, map, 0, out v)) f.SetValue(copy, v);
                }
            copy.destroyed = copy.dying = copy.dontDestroyOnLoad = false;
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
