/// <summary>
/// Body regions of a ragdoll, from smallest to biggest; compared with &gt; to find the biggest.
/// </summary>
public enum RagdollBodyRegion
{
    Hand,
    Foot,
    Arm,
    Leg,
    Head,
    Torso
}
