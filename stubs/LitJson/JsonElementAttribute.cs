// Stand-in for LitJson's JsonElementAttribute (LitJson is not served on NuGet here).
using System;

namespace LitJson;

[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
public sealed class JsonElementAttribute : Attribute
{
    public string Name { get; set; }
}
