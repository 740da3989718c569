/*
 * Field attribute that records a method name, a button label and optional arguments; as a
 * PropertyAttribute it is visible to property drawers, and a field may carry several.
 */
using UnityEngine;

namespace UnityGame.Develop
{
    /// <summary>
    /// ボタン属性
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public sealed class ButtonAttribute : PropertyAttribute
    {
        /// <summary>
        /// Callers here pass the method name as nameof(Output) or the string "ApplyAvatar", with
        /// the button label second.
        /// </summary>
        public ButtonAttribute(string function, string name, params object[] parameters)
        {
            Function = function;
            Name = name;
            Parameters = parameters;
        }

        public string Function { get; private set; }
        public string Name { get; private set; }
        public object[] Parameters { get; private set; }
    }
}
