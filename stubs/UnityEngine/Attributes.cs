// Stand-in for Unity's editor attributes (UnityEngine): markers only, no editor here.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Class)]
public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
[AttributeUsage(AttributeTargets.All)]
public sealed class HideInInspector : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }
[AttributeUsage(AttributeTargets.Field)]
public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
/// <summary>
/// The min and max passed in are dropped here; Unity's RangeAttribute keeps them as readonly
/// fields.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
