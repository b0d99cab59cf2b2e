// Stand-in for the namespace of Unity's UI package, which Card.cs imports and uses nothing from.
namespace UnityEngine.UI
{
    internal static class UIPackage { }
}
