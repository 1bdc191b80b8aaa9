// Stand-in for Unity's ICanvasRaycastFilter, so the scripts can run without the engine.
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
