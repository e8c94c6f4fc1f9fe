using UnityEngine;

namespace Characters
{
    /// <summary>
    /// A renderer whose material slots a skin overrides.
    /// </summary>
    public class TexturePoint : MonoBehaviour
    {
        public TextureLocation texLocation;

        public void SetTextureData(Material material, int slot)
        {
            Renderer target = GetComponent<Renderer>();
            Material[] materials = target.sharedMaterials;
            materials[slot] = material;
            target.sharedMaterials = materials;
        }
    }
}
