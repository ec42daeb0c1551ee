using System;

/// <summary>Marks a reference that must be set on the prefab.</summary>
public class NotNullAttribute : Attribute
{
}

/// <summary>Marks a property that the debug display shows.</summary>
public class DisplayAttribute : Attribute
{
}
