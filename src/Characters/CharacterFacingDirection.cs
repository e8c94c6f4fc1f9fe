namespace Characters
{
    /// <summary>
    /// Which way a shop model faces once rotated (Front = towards the camera).
    /// </summary>
    public enum CharacterFacingDirection
    {
        Front,
        Left,
        Right,
        Back
    }
}
