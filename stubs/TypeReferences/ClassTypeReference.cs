// Stand-in for TypeReferences (an editor helper for picking a class in the inspector):
// ClassTypeReference holds a Type and converts to and from it; ClassExtends is an attribute
// that only records the base type the editor would offer classes of.
using System;

namespace TypeReferences
{
    [Serializable]
    public sealed class ClassTypeReference
    {
        public ClassTypeReference() { }

        public ClassTypeReference(Type type) { Type = type; }

        /// The type from its assembly-qualified name (or a full name the runtime can find).
        public ClassTypeReference(string assemblyQualifiedClassName)
        {
            Type = string.IsNullOrEmpty(assemblyQualifiedClassName) ? null : System.Type.GetType(assemblyQualifiedClassName);
        }

        public Type Type { get; set; }

        public static implicit operator Type(ClassTypeReference reference) { return reference == null ? null : reference.Type; }

        public static implicit operator ClassTypeReference(Type type) { return new ClassTypeReference(type); }

        public override string ToString() { return Type == null ? "(None)" : Type.FullName; }
    }

    /// Limits the classes the editor offers to those deriving from BaseType.
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public sealed class ClassExtendsAttribute : Attribute
    {
        public ClassExtendsAttribute() { }

        public ClassExtendsAttribute(Type baseType) { BaseType = baseType; }

        public Type BaseType { get; private set; }

        public bool AllowAbstract { get; set; }
    }
}
