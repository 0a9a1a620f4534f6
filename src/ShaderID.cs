/*
 * Caches the integer IDs of shader property names in static fields, so callers can pass an int to
 * material and shader setters instead of a string. The first ShaderID component to wake fills
 * every field once and then removes itself; any later copy removes itself at once. Until that
 * first Awake runs, each field holds 0.
 */
using UnityEngine;

public class ShaderID : MonoBehaviour {

    /// <summary>
    /// Static, so it outlives the destroyed component and scene loads; it is never reset, so the
    /// IDs are filled at most once per run.
    /// </summary>
    static bool isInitialized = false;

	public static int _Sat;
    public static int _Offset;
    public static int _Angle;
    public static int _Threshold;
    public static int _UV;
    public static int _TexOffset;
    public static int _Distorsion;
    public static int _ShineOffset;
    public static int _TintAmount;
    public static int _Intensity;
    public static int _Saturation;
    public static int _AspRat;
    public static int _Thickness;
    public static int _Radius;
    public static int _Mult2;
    public static int _Color;
    public static int _Color2;

    public static int _CMedium;
    public static int _BColor;
    public static int _WColor;

    public static int _AddColor;
    public static int _DetailColor;

    public static int _UVs;
    public static int _DetailUV;


    public static int _MaskTex;
    public static int _AlphaTex;
    public static int _DetailTex;
    public static int _SecondTex;
    public static int _MainTex;


    void Awake()
    {
        // A second ShaderID, for example one placed in another scene, leaves the filled IDs
        // untouched.
        if (isInitialized)
        {
            Destroy(this);
            return;
        }

        isInitialized = true;

        // Shader.PropertyToID returns the same int for the same name for the whole run, so these
        // values stay valid after this component is gone.
        _Sat = Shader.PropertyToID("_Sat");
        _Offset = Shader.PropertyToID("_Offset");
        _Angle = Shader.PropertyToID("_Angle");
        _Threshold = Shader.PropertyToID("_Threshold");
        _UV = Shader.PropertyToID("_UV");
        _TexOffset = Shader.PropertyToID("_TexOffset");
        _Distorsion = Shader.PropertyToID("_Distorsion");
        _ShineOffset = Shader.PropertyToID("_ShineOffset");
        _TintAmount = Shader.PropertyToID("_TintAmount");
        _Intensity = Shader.PropertyToID("_Intensity");
        _Saturation = Shader.PropertyToID("_Saturation");
        _AspRat = Shader.PropertyToID("_AspRat");
        _Thickness = Shader.PropertyToID("_Thickness");
        _Radius = Shader.PropertyToID("_Radius");
        _Mult2 = Shader.PropertyToID("_Mult2");
        _Color = Shader.PropertyToID("_Color");
        _Color2 = Shader.PropertyToID("_Color2");

        _CMedium = Shader.PropertyToID("_CMedium");
        _BColor = Shader.PropertyToID("_BColor");
        _WColor = Shader.PropertyToID("_WColor");

        _AddColor = Shader.PropertyToID("_AddColor");
        _DetailColor = Shader.PropertyToID("_DetailColor");

        _UVs = Shader.PropertyToID("_UVs");
        _DetailUV = Shader.PropertyToID("_DetailUV");

        

        _MaskTex = Shader.PropertyToID("_MaskTex");
        _AlphaTex = Shader.PropertyToID("_AlphaTex");
        _DetailTex = Shader.PropertyToID("_DetailTex");
        _SecondTex = Shader.PropertyToID("_SecondTex");
        _MainTex = Shader.PropertyToID("_MainTex");

        // Only the component is destroyed, not its GameObject; the static IDs remain.
        Destroy(this);
        
    }
}
