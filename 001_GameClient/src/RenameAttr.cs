using System;

/// <summary>
/// Inspector label for a serialized field, e.g. [RenameAttr("排行榜列表")]. It only names the field
/// for the editor and changes nothing at run time.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class RenameAttr : Attribute
{
    public readonly string Name;

    public RenameAttr(string name)
    {
        Name = name;
    }
}
