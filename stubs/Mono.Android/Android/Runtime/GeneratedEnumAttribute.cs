// Stand-in for Mono.Android's Android.Runtime.GeneratedEnumAttribute: marks parameters whose int constants were turned into a C# enum by the binding.
namespace Android.Runtime;

/// <summary>Marks a parameter or return value bound from Java int constants to an enum.</summary>
[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
public sealed class GeneratedEnumAttribute : Attribute
{
}
