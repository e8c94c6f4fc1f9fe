/*
 * Renderer spots whose material a skin replaces through TexturePoint.
 */
namespace Characters
{
    public enum TextureLocation
    {
        Body,
        Boat,
        Paddle
    }
}
