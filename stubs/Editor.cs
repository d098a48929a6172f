// Stand-in for Unity's editor and immediate-mode GUI, written from the calls that the project makes. The host puts
// a click or a typed value in GUI.pending (label -> true, a number or an Object); the first control with that label
// takes it and sets GUI.changed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEngine
{
    public static class GUI
    {
        public static bool changed;
        public static Dictionary<string, object> pending = new Dictionary<string, object>();

        internal static bool Take(string label, out object value)
        {
            changed |= pending.Remove(label, out value);
            return value != null;
        }
    }

    public static class GUILayout
    {
        public static bool Button(string text) => GUI.Take(text, out _);
    }
}

namespace UnityEditor
{
    public class CustomEditor : Attribute
    {
        public Type inspectedType;
        public CustomEditor(Type inspectedType) { this.inspectedType = inspectedType; }
    }

    public class SerializedObject
    {
        public void ApplyModifiedProperties() { }
    }

    public class Editor : ScriptableObject
    {
        public Object target;
        public SerializedObject serializedObject = new SerializedObject();

        public static Editor CreateEditor(Object target)
        {
            Type type = target.GetType().Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<CustomEditor>()?.inspectedType == target.GetType());
            Editor editor = (Editor)Activator.CreateInstance(type ?? typeof(Editor));
            editor.target = target;
            return editor;
        }

        // The default inspector: each shown number or bool field takes the value typed under its name.
        public virtual void OnInspectorGUI()
        {
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (field.FieldType.IsPrimitive && (field.IsPublic || field.IsDefined(typeof(SerializeField))) && GUI.Take(field.Name, out object value))
                    field.SetValue(target, Convert.ChangeType(value, field.FieldType));
        }
    }

    public static class EditorGUILayout
    {
        public static Object ObjectField(string label, Object obj, Type objType, bool allowSceneObjects) => GUI.Take(label, out object value) ? (Object)value : obj;
        public static int IntField(string label, int value) => GUI.Take(label, out object typed) ? Convert.ToInt32(typed) : value;
        public static void Space() { }
    }

    public static class EditorUtility
    {
        public static List<Object> dirty = new List<Object>();
        public static void SetDirty(Object target) => dirty.Add(target);
    }
}
