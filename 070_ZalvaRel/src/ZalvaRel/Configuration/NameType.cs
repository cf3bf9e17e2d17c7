/*
 * Holds a property's name, type name, default value and mask. Each can be read publicly and set
 * only through internal setters within this assembly.
 */
using ZalvaRel;

namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Being a struct, a setter called on a copy changes only that copy, not the original.
    /// </summary>
    public struct NameType
    {
        private string pName;
        private string pTypeName;
        private object pDefValue;
        private string pMask;

        public string Name { get { return (pName); } }
        internal void SetName(string propName) { pName = propName; }

        public string TypeName { get { return (pTypeName); } }
        internal void SetTypeName(string propTypeName) { pTypeName = propTypeName; }

        public object DefValue { get { return (pDefValue); } }
        internal void SetDefValue(object propDefVal) { pDefValue = propDefVal; }

        public string Mask { get { return (pMask); } }
        internal void SetMask(string propMask) { pMask = propMask; }

    }
}
