// Stand-in for the Spine runtime (Spine, Spine.Unity): SkeletonGraphic as a UI graphic that draws nothing.
namespace Spine
{
}

namespace Spine.Unity
{
    public class SkeletonGraphic : UnityEngine.UI.MaskableGraphic
    {
    }
}
