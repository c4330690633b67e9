// Stand-in for Unity's Instantiate: clones a GameObject tree (or a ScriptableObject/asset), copying component fields and pointing in-tree references at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_Destroyed)
				throw new ArgumentException("Instantiate of a missing or destroyed object");

			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if ((object)srcComp != null) srcGo = srcComp.m_GameObject;

			if ((object)srcGo == null)
			{
				// asset (ScriptableObject, Sprite, ...): a field copy
				Dictionary<object, object> m = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				m[original] = copy;
				CopyFields(original, copy, m);
				copy.name = original.name + "(Clone)";
				ScriptableObject so = copy as ScriptableObject;
				if ((object)so != null) EngineLoop.ScriptableCreated(so);
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone;
			EngineLoop.s_Suspend++;
			try
			{
				clone = CloneTree(srcGo, map);
				foreach (KeyValuePair<object, object> kv in new List<KeyValuePair<object, object>>(map))
				{
					Component sc = kv.Key as Component;
					if ((object)sc == null || sc is Transform) continue;
					CopyFields(sc, kv.Value, map);
				}
				clone.name = srcGo.name + "(Clone)";
				Transform t = clone.m_Transform;
				if ((object)parent != null)
				{
					if (worldStays)
					{
						Vector3 wp = srcGo.m_Transform.position;
						Quaternion wr = srcGo.m_Transform.rotation;
						t.AttachRaw(parent);
						t.position = wp;
						t.rotation = wr;
					}
					else t.AttachRaw(parent);
				}
				if (position.HasValue) t.position = position.Value;
				if (rotation.HasValue) t.rotation = rotation.Value;
			}
			finally
			{
				EngineLoop.s_Suspend--;
			}
			EngineLoop.RefreshHierarchy(clone);
			if ((object)srcComp != null) return (Object)map[srcComp];
			return clone;
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.name, src.m_Transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			map[src] = go;
			go.m_ActiveSelf = src.m_ActiveSelf;
			go.tag = src.tag;
			go.layer = src.layer;
			go.m_Transform.CopyLocalFrom(src.m_Transform);
			RectTransform srt = src.m_Transform as RectTransform;
			if ((object)srt != null) ((RectTransform)go.m_Transform).CopyRectFrom(srt);
			map[src.m_Transform] = go.m_Transform;
			foreach (Component c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component nc = (Component)CreateInstance(c.GetType());
				go.AttachClonedComponent(nc);
				map[c] = nc;
				Behaviour sb = c as Behaviour;
				if ((object)sb != null) ((Behaviour)nc).m_Enabled = sb.m_Enabled;
				EngineLoop.ComponentAdded(nc);
			}
			foreach (Transform child in src.m_Transform.m_Children)
			{
				GameObject cc = CloneTree(child.m_GameObject, map);
				cc.m_Transform.AttachRaw(go.m_Transform);
			}
			return go;
		}

		static object CreateInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		// fields declared below Object/Component/Behaviour/MonoBehaviour/ScriptableObject
		static FieldInfo[] FieldsOf(Type type)
		{
			FieldInfo[] r;
			if (s_Fields.TryGetValue(type, out r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				bool engineType = t.Assembly == s_EngineAssembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsLiteral) continue;
					// stand-in types keep all their state; game types follow Unity's serialization rule
					if (!engineType && !IsSerialized(f)) continue;
					list.Add(f);
				}
			}
			r = list.ToArray();
			s_Fields[type] = r;
			return r;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && f.GetCustomAttribute(typeof(SerializeField)) == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			// Nested containers such as List<List<int>> or int[][] pass this check and get copied,
			// whereas Unity's serializer does not serialize them.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if ((t.Namespace ?? "").StartsWith("System")) return false;
			// the stand-ins' value types and classes count as serializable (the real plugins' types are)
			return t.IsSerializable || t.Assembly == s_EngineAssembly;
		}

		// [Serializable] classes are copied by value (a new instance per clone); other classes are shared
		static bool IsCopiedByValue(Type t)
		{
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if ((t.Namespace ?? "").StartsWith("System")) return false;
			return t.IsSerializable;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			CopyFields(src, dst, map, 0);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in FieldsOf(src.GetType()))
			{
				object v = CopyValue(f.GetValue(src), map, depth);
				if (v == null && f.DeclaringType.Assembly != s_EngineAssembly) v = UnityDefault(f.FieldType, depth);
				f.SetValue(dst, v);
			}
		}

		// Unity's serializer never leaves a serialized array, List or [Serializable] class field null: it makes an empty one
		static object UnityDefault(Type t, int depth)
		{
			if (depth > 7 || typeof(Object).IsAssignableFrom(t) || t == typeof(string)) return null;
			if (t.IsArray) return t.GetArrayRank() == 1 ? Array.CreateInstance(t.GetElementType(), 0) : null;
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (t.IsValueType || t.IsAbstract || !IsCopiedByValue(t) || t.Assembly == s_EngineAssembly) return null;
			if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
			object o = Activator.CreateInstance(t, true);
			foreach (FieldInfo f in FieldsOf(t))
				if (f.GetValue(o) == null) f.SetValue(o, UnityDefault(f.FieldType, depth + 1));
			return o;
		}

		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			object mapped;
			if (map.TryGetValue(v, out mapped)) return mapped;
			if (v is Object) return v;
			if (v is Delegate) return CopyDelegate((Delegate)v, map);
			if (t.IsValueType) return v;
			if (depth > 16) return v;
			if (t.IsArray)
			{
				Array a = (Array)v;
				if (a.Rank != 1) return a.Clone();
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList nl = (IList)Activator.CreateInstance(t, src.Count);
				map[v] = nl;
				foreach (object o in src) nl.Add(CopyValue(o, map, depth + 1));
				return nl;
			}
			if (t.IsGenericType && (t.GetGenericTypeDefinition() == typeof(Dictionary<,>) || t.GetGenericTypeDefinition() == typeof(HashSet<>) || t.GetGenericTypeDefinition() == typeof(Queue<>)))
			{
				// the stand-ins' own state: a shallow copy, not a shared instance
				object copy = Activator.CreateInstance(t, v);
				map[v] = copy;
				return copy;
			}
			if (IsCopiedByValue(t))
			{
				object copy = CreateInstance(t);
				// The map holds one copy per source object, so two fields that share a
				// [Serializable] instance still share it in the clone, whereas Unity's serializer
				// gives each field its own copy.
				map[v] = copy;
				CopyFields(v, copy, map, depth + 1);
				return copy;
			}
			return v;
		}

		static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate[] parts = d.GetInvocationList();
			Delegate result = null;
			foreach (Delegate p in parts)
			{
				Delegate np = p;
				object target;
				if (p.Target != null && map.TryGetValue(p.Target, out target))
				{
					try { np = Delegate.CreateDelegate(p.GetType(), target, p.Method); }
					catch (Exception) { np = p; }
				}
				result = Delegate.Combine(result, np);
			}
			return result;
		}
	}
}
