/*
 * Wraps a COM or other late-bound object and reaches its properties and methods by name through
 * reflection, so AutoCAD ActiveX objects such as the application and its preferences can be used
 * without typed interop. Every call returns a new wrapper around its result, which lets calls be
 * chained. Calls return null when the member is missing, throws, or yields null. Collection
 * objects are walked by reading Count and calling Item with each index from zero.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autodesk.AutoCAD.ApplicationServices;

namespace syteria
{
    public class AxObject : IEnumerable<AxObject>
    {
        /// <summary>
        /// Runtime type of Value, found once in the constructor and used for every InvokeMember
        /// call.
        /// </summary>
        private Type _type;

        /// <summary>
        /// Each read builds a new wrapper; nothing is cached between reads.
        /// </summary>
        public static AxObject AcadApplication
        {
            get
            {
                return new AxObject(Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication);
            }
        }

        public static AxObject Preferences
        {
            get
            {
                return new AxObject(Autodesk.AutoCAD.ApplicationServices.Application.Preferences);
            }
        }

        public object Value { get; private set; }

        public AxObject(object value)
        {
            Value = value;
            _type = Type.GetTypeFromHandle(Type.GetTypeHandle(Value));
        }

        public AxObject GetProperty(string propertyName)
        {
            try
            {
                // Any exception is swallowed, so a null result does not tell a missing property
                // from one that returned null.
                object obj = _type.InvokeMember(propertyName, BindingFlags.GetProperty, null, Value, new object[] { });
                if (obj != null)
                {
                    return new AxObject(obj);
                }
            }
            catch { }
            return null;
        }

        public void SetProperty(string propertyName, object value)
        {
            try
            {
                // Failures are swallowed, so the caller gets no sign that the value was not set.
                _type.InvokeMember(propertyName, BindingFlags.SetProperty, null, Value, new[] { value });
            }
            catch { }
        }

        public AxObject Invoke(string methodName, params object[] args)
        {
            try
            {
                object obj = _type.InvokeMember(methodName, BindingFlags.InvokeMethod, null, Value, args);
                if (obj != null)
                {
                    return new AxObject(obj);
                }
            }
            catch { }
            return null;
        }

        public void ForEach(Action<AxObject> action)
        {
            // Expects Count to be an int and Item to take a zero-based index: a Count of 3 calls
            // Item(0), Item(1) and Item(2). Any item that Invoke cannot fetch reaches the action
            // as null.
            int count = (int)GetProperty("Count").Value;
            for (int i = 0; i < count; i++)
            {
                action.Invoke(Invoke("Item", i));
            }
        }

        public IEnumerator<AxObject> GetEnumerator()
        {
            // Count is read once when enumeration starts, and each item is fetched only when the
            // enumerator advances to it.
            int count = (int)GetProperty("Count").Value;
            for (int i = 0; i < count; i++)
            {
                yield return Invoke("Item", i);
            }
        }

        /// <summary>
        /// The non-generic enumerator repeats the same Count and Item walk.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            int count = (int)GetProperty("Count").Value;
            for (int i = 0; i < count; i++)
            {
                yield return Invoke("Item", i);
            }
        }
    }
}
