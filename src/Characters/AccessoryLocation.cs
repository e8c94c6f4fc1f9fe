/*
 * Places an AccessoryPoint can stand for when a skin's accessory attaches.
 */
namespace Characters
{
    public enum AccessoryLocation
    {
        Head,
        Face,
        Back,
        Boat
    }
}
