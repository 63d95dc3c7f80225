using System.Collections;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;

namespace Tests
{
    // What the tests read of an open simulation: its scene-held fields, as the scene filled them.
    static class Sim
    {
        /// <summary>
        /// Non-public is included so that private scene-held fields can be read. Static fields are
        /// not found.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// An unknown name gives a null field and throws, so a misspelled name fails the test.
        /// </summary>
        public static object Field(object o, string name) => o.GetType().GetField(name, Any).GetValue(o);

        public static T Field<T>(string name) => (T)Field(Driver.Simulation(), name);

        /// <summary>The field <paramref name="inner"/> of element <paramref name="i"/> of the simulation's array <paramref name="array"/>.</summary>
        public static T Element<T>(string array, int i, string inner) => (T)Field(((IList)Field(Driver.Simulation(), array))[i], inner);

        public static bool Shown(string text) => Driver.Texts().Any(t => t.text == text);
    }
}
