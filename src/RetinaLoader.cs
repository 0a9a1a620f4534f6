/*
 * Assigns textures from Resources to shared materials at runtime, using a "Retina/" subfolder on
 * large, high-memory screens. Awake registers the static instance, Start loads the main menu
 * background, and the static LoadTextures later fills the normal and masked material lists through
 * that instance. ClearMaterials removes those textures again. HighQuality separately tunes global
 * shader LOD and physics solver iterations.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections.Generic;

[RequireComponent(typeof(DontDestroy))]
public class RetinaLoader : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last component to awake wins, and static calls made before any Awake do
    /// nothing.
    /// </summary>
    private static RetinaLoader instance;
    /// <summary>
    /// Null until IsFastDevice is first read, then caches CheckFastDevice's result.
    /// </summary>
    private static bool? isFastDevice = null;
    [UnityEngine.SerializeField, FormerlySerializedAs("mainMenuMaterial")]
    private Material mainMenuBGMaterial;
    [UnityEngine.SerializeField, FormerlySerializedAs("alpha_materials")]
    private List<Material> maskedMaterials;
    [UnityEngine.SerializeField, FormerlySerializedAs("normal_materials")]
    private List<Material> normalMaterials;

    private static bool highQuality = true;

    private static bool CheckFastDevice()
    {
        return true;
    }

    public static void LoadTextures(bool forceNonRetina = false)
    {
        if (instance != null)
            instance.InnerLoadTextures(forceNonRetina);
    }

    public static bool IsFastDevice
    {
        get
        {
            if (!isFastDevice.HasValue)
                isFastDevice = CheckFastDevice();
            return isFastDevice.Value;
        }
    }

    private bool IsRetina
    {
        get
        {
            // Both tests are strict: a 1920-pixel-wide screen with 2048 MB qualifies, but 1600
            // pixels or 750 MB does not.
            return IsFastDevice && SystemInfo.systemMemorySize > 750 && Screen.width > 1600;
        }
    }

    public static bool HighQuality
    {
        get { return RetinaLoader.highQuality; }
        set
        {
            RetinaLoader.highQuality = value;
            // The field starts true, but shader and physics settings change only when this setter
            // is assigned.
            if (value)
            {
                Shader.globalMaximumLOD = int.MaxValue;
                Physics.solverIterationCount = 12;
            }
            else
            {
                Shader.globalMaximumLOD = 310;
                Physics.solverIterationCount = 5;
            }
        }
    }

    private void Awake()
    {
        instance = this;

    }

    private void Start()
    {
        LoadMainMenuTextures();
    }

    private void InnerLoadTextures(bool forceNonRetina)
    {
        // Unlike LoadMainMenuTextures, callers can force base resolution here.
        var _retina = !forceNonRetina && IsRetina;
        var _prefix = _retina ? "Retina/" : string.Empty;
        Debug.Log("Loading textures, Retina = " + _retina);
        foreach (var _mat in normalMaterials)
           _mat.SetTexture(ShaderID._MainTex, Resources.Load<Texture2D>(_prefix + _mat.name));

        foreach (var _mat in maskedMaterials)
        {
            _mat.SetTexture(ShaderID._MainTex, Resources.Load<Texture2D>(_prefix + _mat.name));
            // Masked materials also load an alpha texture with an "_alpha" suffix.
            _mat.SetTexture(ShaderID._AlphaTex, Resources.Load<Texture2D>(_prefix + _mat.name + "_alpha"));
        }
    }

    public void LoadMainMenuTextures()
    {
        var _retina = IsRetina;
        var _prefix = _retina ? "Retina/" : string.Empty;
        Debug.Log("Loading MainMenu textures, Retina = " + _retina);
        mainMenuBGMaterial.SetTexture(ShaderID._MainTex, Resources.Load<Texture2D>(_prefix + mainMenuBGMaterial.name));
        mainMenuBGMaterial.SetTexture(ShaderID._AlphaTex, Resources.Load<Texture2D>(_prefix + mainMenuBGMaterial.name + "_alpha"));
    }

    [ContextMenu("Clear Materials")]
    public void ClearMaterials()
    {
        foreach (var _mat in normalMaterials)
            _mat.SetTexture(ShaderID._MainTex, null);

        foreach (var _mat in maskedMaterials)
        {
            _mat.SetTexture(ShaderID._MainTex, null);
            _mat.SetTexture(ShaderID._AlphaTex, null);
        }
        // Runs after every reference is nulled so the released textures can be unloaded.
        Resources.UnloadUnusedAssets();
    }
}
