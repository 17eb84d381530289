// The tests' common start: a fresh world through the Host's own setup, one per test, with a fresh
// PlayerPrefs folder; test classes never run in parallel (the engine is one static world).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class World : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

        /// <summary>Starts the game as the Host does, in the given first scene, with pads connected.</summary>
        protected void Start(string scene = null, int pads = 0)
        {
            ResetStatics();
            Host.Player.Setup(DataFolder, scene, pads);
        }

        private static List<(FieldInfo field, Func<object> start)> _statics;

        /// <summary>
        /// The game assembly's static fields back to their values at the start of the process, as
        /// in a fresh run: values as they were, collections and other objects made anew.
        /// </summary>
        private static void ResetStatics()
        {
            if (_statics == null)
            {
                _statics = new List<(FieldInfo, Func<object>)>();
                foreach (Type type in typeof(MasterInvoker).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!field.IsLiteral && !field.IsInitOnly) _statics.Add((field, StartValue(field.GetValue(null))));
                }
            }
            foreach ((FieldInfo field, Func<object> start) in _statics) field.SetValue(null, start());
        }

        private static Func<object> StartValue(object value)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate || value is UnityEngine.Object) return () => value;
            if (value is IList list && !(value is Array))
            {
                object[] items = list.Cast<object>().ToArray();
                return () => { IList fresh = (IList)Activator.CreateInstance(value.GetType()); foreach (object item in items) fresh.Add(item); return fresh; };
            }
            ConstructorInfo ctor = value.GetType().GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor == null || (value is IEnumerable && ((IEnumerable)value).GetEnumerator().MoveNext())) return () => value;
            return () => ctor.Invoke(null);
        }

        /// <summary>An object with the given engine components and a game component set up before it wakes, as a scene holds it.</summary>
        protected static T Place<T>(Action<T> setup, params Type[] engine) where T : Component
        {
            GameObject go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            foreach (Type type in engine) go.AddComponent(type);
            T component = go.AddComponent<T>();
            setup(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>Runs frames with the key script's input, as the Host does.</summary>
        protected void Run(int frames, string keys = null)
        {
            Host.Player.Run(Host.Player.ParseKeys(keys), frames);
        }

        /// <summary>The keys that open the developer panel from the given frame: GameplaySettings' password, a letter every other frame, then F11.</summary>
        protected static string OpenDeveloperPanel(int frame)
        {
            return string.Join(",", "PASSWORD".Select((key, i) => key + "@" + (frame + 2 * i))) + ",F11@" + (frame + 16);
        }

        public virtual void Dispose()
        {
            if (!StandIn.HasQuit) StandIn.Quit();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
