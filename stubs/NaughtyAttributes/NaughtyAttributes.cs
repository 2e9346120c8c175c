// Stand-in for NaughtyAttributes (outside library, not served by NuGet): the inspector attributes the project
// puts on fields (Foldout, ReorderableList, Dropdown, ReadOnly). They only mark fields for an editor, which
// does not run here, so they hold their arguments and do nothing else.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class FoldoutAttribute : Attribute
    {
        public string Name { get; private set; }
        public FoldoutAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReorderableListAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class DropdownAttribute : Attribute
    {
        public string ValuesName { get; private set; }
        public DropdownAttribute(string valuesName) { ValuesName = valuesName; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ReadOnlyAttribute : Attribute { }
}
