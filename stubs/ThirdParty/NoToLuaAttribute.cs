// Stand-in for the ToLua binding generator's [NoToLua] attribute (global namespace): a marker with no effect here.
using System;

[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
public sealed class NoToLuaAttribute : Attribute
{
}
