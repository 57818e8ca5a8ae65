// Stand-in for the engine's Java bridge: AndroidJavaClass names a Java class, found here as the
// .NET type of the same full name (the channel SDK stand-in in stubs/Engine/Android); calls and
// static fields are reached by reflection.
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal object target;
        internal Type type;

        internal AndroidJavaObject(object target) { this.target = target; type = target == null ? null : target.GetType(); }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Invoke(methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            object value = type.GetField(fieldName, BindingFlags.Public | BindingFlags.Static).GetValue(null);
            if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(value);
            return (FieldType)value;
        }

        private object Invoke(string methodName, object[] args)
        {
            if (type == null) throw new Exception("AndroidJavaObject: no object to call " + methodName + " on");
            // Picks the first public instance method with that name and argument count, ignoring
            // argument types, whereas Unity resolves the Java method by its signature.
            MethodInfo m = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == args.Length);
            if (m == null) throw new Exception("AndroidJavaObject: no method " + methodName + " on " + type.FullName);
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        /// <summary>
        /// Dispose does nothing here, whereas Unity's releases the Java object reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(null)
        {
            type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType(className, false)).FirstOrDefault(t => t != null);
            if (type == null) throw new Exception("AndroidJavaClass: class not found: " + className);
        }
    }
}
