// Stand-in for UIParticle (Coffee.UIExtensions; outside library, not served by NuGet): the component that shows
// particle systems inside uGUI. Plain: the project only switches its object on and off.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIParticle : MonoBehaviour { }
}

namespace Coffee.UIParticle
{
    /// <summary>One project file imports this namespace and uses nothing from it; this keeps the import valid.</summary>
    public static class UIParticleNamespace { }
}
