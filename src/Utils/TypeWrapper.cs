/*
 * A System.Type that survives serialization, stored by its assembly-qualified name.
 */
using System;
using UnityEngine;

namespace Utils
{
    [Serializable]
    public class TypeWrapper
    {
        [SerializeField]
        private string name = string.Empty;

        public Type Type
        {
            get { return string.IsNullOrEmpty(name) ? null : Type.GetType(name); }
            set { name = value == null ? string.Empty : value.AssemblyQualifiedName; }
        }
    }
}
