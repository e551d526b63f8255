/*
 * Declares Spine attachment, blend and wrap enums plus loader and timeline interfaces.
 */
namespace Spine
{
    public enum AttachmentType : int
    {
        region = 0,
        boundingbox = 1,
        mesh = 2,
        skinnedmesh = 3,
    }

    public enum BlendMode : int
    {
        normal = 0,
        additive = 1,
        multiply = 2,
        screen = 3,
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    public enum TextureWrap : int
    {
        MirroredRepeat = 0,
        ClampToEdge = 1,
        Repeat = 2,
    }

    public interface Timeline
    {
        void Apply(Skeleton skeleton, float lastTime, float time, ExposedList<Event> events, float alpha);
    }
}
