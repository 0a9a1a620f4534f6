/*
 * Writes a red fade into an 11×11 vertex grid from background thresholds.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class VertexColorer : MonoBehaviour
{
    public	int	tileIndex;

    MeshFilter mf;
    Color32[] colors;
    
    public float blendFactor = .2f;

    void Awake()
    {
        mf = GetComponent<MeshFilter>();
        colors = new Color32[121];
    }

    public void UpdateVertices(Backgrounds bkg)
    {
    	Vector2[] UV = mf.mesh.uv;
    	float[] thresholds = bkg.GetThresholds();
    	
    	for(int i = 0; i < 11; i++)
    	{
	    	for(int j = 0; j < 11; j++)
	    	{
	    		// Lerp clamps to 0–1; with blend 0.2, threshold 3, tileIndex 1 and u 0.5, the
	    		// value is 0.3, giving red 255 − 76 = 179.
	    		colors[i * 11 + j].r = (byte)(255 - (byte)(255 * Mathf.Lerp(0f, 1f, blendFactor * (thresholds[i] - tileIndex - UV[i * 11 + j].x))));
	    	}	
    	}
    	
        mf.mesh.colors32 = colors;
    }
}
