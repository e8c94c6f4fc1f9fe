/*
 * Camera image effect that recolours the frame through two 3D colour lookup tables. Each
 * LUTMaterial slot turns a 2D strip texture into a 3D texture. OnEnable first gives both slots an
 * identity table, Update creates the shader material and reconverts a slot when its assigned
 * texture changes, and OnRenderImage blits the frame through the material with both tables, the
 * blend amount, the tint, the circle center and progress, and the screen aspect. Until the
 * material and both tables exist, the frame is copied unchanged.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class CustomLUT : MonoBehaviour 
{
    [Tooltip("Shader to use for the lookup.")]
    public Shader Shader;

    [Tooltip("Texture to use for the lookup. Make sure it has read/write enabled and mipmaps disabled. The height must equal the square root of the width.")]
    public Texture2D LookupTexture1;

    [Tooltip("Texture 2 to use for the lookup. Make sure it has read/write enabled and mipmaps disabled. The height must equal the square root of the width.")]
    public Texture2D LookupTexture2;

    [Tooltip("Center of Circle")]
    public Vector2 centerPoint;

    [Range(0.0f, 1.0f)]
    [Tooltip("Lerp between original (0) and corrected color (1)")]
    public float Amount = 1.0f;

    [Tooltip("Tint color, applied to the final pixel")]
    public Color TintColor = Color.white;

    [Range(0.0f, 1.0f)]
    [Tooltip("Lerp between original (0) and corrected color (1)")]
    public float circleProgress = 1.0f;

    private float yScale = 1.0f;
    private Material material;
    private int lutSize;
    private float lutScale;
    private float lutOffset;

    public LUTMaterial lutMaterial1;
    public LUTMaterial lutMaterial2;
    
    void CreateMaterial() {
        if (Shader == null) {
            material = null;
            Debug.LogError("Must set a shader to use LUT");
            return;
        }
        
        material = new Material(Shader);
        material.hideFlags = HideFlags.HideAndDontSave;
    }

    void OnEnable() 
    {   
        if (GetComponent<Camera>() == null) {
            Debug.LogError("This script must be attached to a Camera");
        }

        // This is height divided by width, for example 1080 / 1920 = 0.5625 for a landscape HD
        // screen, and the shader receives it as _YScale.
        yScale = (float)Screen.height / (float)Screen.width;

        lutMaterial1.SetIdentityLut();
        lutMaterial2.SetIdentityLut();
    }

    void Start() {
    }

    void Update() {
        if (material == null) CreateMaterial();
        // Reconverts only when the assigned texture differs from the one last converted.
        // A slot that failed to convert has no table, so it sets no size.
        if (LookupTexture1 != lutMaterial1.Texture && lutMaterial1.Convert(LookupTexture1)) {
            SetLUTSize(lutMaterial1.LUTWidth());
        }
        if (LookupTexture2 != lutMaterial2.Texture && lutMaterial2.Convert(LookupTexture2)) {
            SetLUTSize(lutMaterial2.LUTWidth());
        }
    }

    /// <summary>
    /// Both slots share one size, and whichever slot converted last in Update sets it.
    /// </summary>
    void SetLUTSize(int lutSize) {
        this.lutSize = lutSize;
        // These values map a colour channel c to the sample point c * scale + offset. For lutSize
        // 16, scale is 15/16 = 0.9375 and offset is 1/32 = 0.03125, so c = 0 lands on 0.03125 (the
        // centre of the first texel) and c = 1 lands on 0.96875 (the centre of the last texel).
        lutScale = ((float)lutSize - 1.0f) / (1.0f * (float)lutSize);
        lutOffset = 1.0f / (2.0f * (float)lutSize);
    }

    void OnDisable() {
        // The hidden material is not saved, so it is released here; Update builds it again.
        if (material != null) DestroyImmediate(material);
    }

    void OnDestroy() {
        lutMaterial1.OnDestroy();
        lutMaterial2.OnDestroy();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination) 
    {
        if (material == null || lutMaterial1 == null || lutMaterial2 == null ||
                (!(lutMaterial1.IsLoaded()) || !(lutMaterial2.IsLoaded()))) {
            Graphics.Blit(source, destination);
            return;
        }

        material.SetTexture("_MainTex", source);
        material.SetFloat("_Amount", Amount);
        material.SetColor ("_TintColor", TintColor);
        material.SetVector("_Center", centerPoint);
        material.SetFloat("_CircleProgress", circleProgress);
        material.SetFloat("_YScale", yScale);

        material.SetFloat("_Scale", lutScale);
        material.SetFloat("_Offset", lutOffset);

        lutMaterial1.Apply("_ClutTex1", material);
        lutMaterial2.Apply("_ClutTex2", material);

        
        // Shader pass 1 is used in linear colour space and pass 0 in gamma.
        Graphics.Blit(source, destination, material, QualitySettings.activeColorSpace == ColorSpace.Linear ? 1 : 0);
    }
}

/// <summary>
/// One lookup slot: it remembers the 2D source it was last given and owns the 3D texture built from
/// it, destroying the old texture before building a new one.
/// </summary>
[Serializable]
public class LUTMaterial
{
    private Texture3D converted3DLut = null;
    private Texture2D texture = null;

    public Texture2D Texture {
        get { return texture; }
    }

    /// <summary>
    /// Unity's overloaded equality makes a destroyed texture compare equal to null, so a slot whose
    /// table was destroyed during a failed conversion reports that it is not loaded.
    /// </summary>
    public bool IsLoaded() {
        return (converted3DLut != null);
    }

    public void Apply(string key, Material material) {
        material.SetTexture(key, converted3DLut);
    }

	public void SetIdentityLut ()
	{
        // Without 3D texture support, the slot is left as it is.
        if (!SystemInfo.supports3DTextures) {
            return;
        }
        // Forgets the converted texture, so CustomLUT.Update converts it again after OnEnable.
        texture = null;
        
        if (converted3DLut != null) {
			UnityEngine.Object.DestroyImmediate(converted3DLut);
        }

		const int dim = 16;
		var newC = new Color[dim*dim*dim];
		// This builds a 16x16x16 identity grid. The step is 1/15, so index i gives the channel
		// value i/15, from 0 at index 0 to 1 at index 15. Red follows x, green follows y and blue
		// follows z, so every colour maps to itself.
		float step = 1.0f / (1.0f*dim - 1.0f);
		for(int i = 0; i < dim; i++) {
			for(int j = 0; j < dim; j++) {
				for(int k = 0; k < dim; k++) {
					newC[i + (j*dim) + (k*dim*dim)] = new Color((float)i * 1.0f * step, (float)j * 1.0f * step, (float)k * 1.0f * step, 1.0f);
				}
			}
		}
		converted3DLut = new Texture3D(dim, dim, dim, TextureFormat.ARGB32, false);
		converted3DLut.SetPixels(newC);
		converted3DLut.Apply();
		converted3DLut.wrapMode = TextureWrapMode.Clamp;
	}

    /// <summary>
    /// A strip is accepted when its height equals the floored square root of its width, for example
    /// 256 wide by 16 high; null is rejected.
    /// </summary>
    public bool ValidDimensions (Texture2D tex2d) {
        if (tex2d == null) {
            return false;
        }
        int h = tex2d.height;
        if (h != Mathf.FloorToInt(Mathf.Sqrt(tex2d.width))) {
            return false;
        }
        return true;
    }

    internal bool Convert(Texture2D lookupTexture) {
        if (!SystemInfo.supports3DTextures) {
            Debug.LogError("System does not support 3D textures");
            return false;
        }

        // A null texture restores the identity table and still counts as success, so CustomLUT
        // then sets its size from the 16-wide table.
        if (lookupTexture == null) {
            SetIdentityLut();
        }
        else {
            // Because the texture is recorded first, Update will not try this texture again until
            // the assignment changes, even if the conversion fails below.
            texture = lookupTexture;

            if (converted3DLut != null) {
                UnityEngine.Object.DestroyImmediate(converted3DLut);
            }

            if (lookupTexture.mipmapCount > 1) {
                Debug.LogError("Lookup texture must not have mipmaps");
                return false;
            }

            try {
                int dim = lookupTexture.height;

                if (!ValidDimensions(lookupTexture)) {
                    Debug.LogError("Lookup texture dimensions must be a power of two. The height must equal the square root of the width.");
                    return false;
                }

                Color[] c = lookupTexture.GetPixels();
                
                // Flipping
                Color[] n = new Color[c.Length];
                // The strip is read as dim square tiles laid side by side, with GetPixels
                // returning rows bottom to top. Voxel (i, j, r) takes the strip pixel at column
                // r*dim + i and row dim-1-j, so tile r becomes depth slice r with its rows
                // flipped.
                for (int i = 0; i < dim; i++) {
                    for (int j = 0; j < dim; j++) {
                        for (int r = 0; r < dim; r++) {
                            int flipJ = dim - j - 1;
                            n[i + (j * dim) + (r * dim * dim)] = c[r * dim + i + flipJ * dim * dim];
                        }
                    }
                }

                converted3DLut = new Texture3D(dim, dim, dim, TextureFormat.ARGB32, false);
                converted3DLut.SetPixels(n);
                converted3DLut.Apply();
                converted3DLut.wrapMode = TextureWrapMode.Clamp;
            }
            catch (Exception ex) {
                Debug.LogError("Unable to convert texture to LUT texture, make sure it is read/write. Error: " + ex);
                return false;
            }
        }

        return true;
    }

    public int LUTWidth() {
        return converted3DLut.width;
    }

    /// <summary>
    /// Releases the table when CustomLUT is destroyed, and clears the field so that IsLoaded
    /// reports false afterwards.
    /// </summary>
    public void OnDestroy() {
        if (converted3DLut != null) UnityEngine.Object.DestroyImmediate(converted3DLut);
        converted3DLut = null;
    }
}
