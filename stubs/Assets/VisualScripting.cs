// Stand-in for Unity Visual Scripting (Unity.VisualScripting: GetOrAddComponent) and for namespaces
// the scripts import without using (Michsky.MUIP, Unity.VisualScripting.Antlr3.Runtime.Misc,
// UnityEngine.Networking); a namespace only exists in an assembly through a type, hence the markers.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}

namespace Michsky.MUIP
{
    internal static class NamespaceMarker
    {
    }
}

namespace Unity.VisualScripting.Antlr3.Runtime.Misc
{
    internal static class NamespaceMarker
    {
    }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker
    {
    }
}
