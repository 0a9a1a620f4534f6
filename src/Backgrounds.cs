/*
 * Drives the map background. Init spawns a ghost prefab under every listed anchor and shows the
 * episode decorations for completed episodes. A theme position t picks two entries of
 * themeCheckpoints and blends them, and GetThresholds returns that blend as 11 values.
 * EnableEpisode moves t to one below the episode, and a coroutine then raises it by one. Each
 * frame it passes this component to every map tile's UpdateVertices, and it refreshes the
 * decorations at the end. GetThresholds needs at least one checkpoint.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using ZenraTra;

public class Backgrounds : MonoBehaviour
{
    /// <summary>
    /// One stop on the theme scale. GetThresholds reads thresholds[0] to thresholds[10], so each
    /// entry needs at least 11 values.
    /// </summary>
    [System.Serializable]
    public class ThemeCheckpoint
    {
        public float[] thresholds;
    }

    public GameObject p_blue_ghost;
    public GameObject p_orange_ghost;
    public GameObject p_pink_ghost;
    public GameObject p_red_ghost;

    public List<GameObject> blue_ghosts_positions;
    public List<GameObject> orange_ghosts_positions;
    public List<GameObject> pink_ghosts_positions;
    public List<GameObject> red_ghosts_positions;

    /// <summary>
    /// Index 0 is always shown. Index N (1 to 8) is shown exactly when episode_N is completed.
    /// Entries may be null and the list may be short, because each access checks count and null.
    /// </summary>
    public List<GameObject> episodeObjects = new List<GameObject>();

    public  List<ThemeCheckpoint>    themeCheckpoints = new List<ThemeCheckpoint>();
    public  List<VertexColorer>      mapTiles         = new List<VertexColorer>();

    /// <summary>
    /// The integer part picks the checkpoint to blend from, and the fraction is how far to blend
    /// toward the next one.
    /// </summary>
    public float     t = 0;

    public void Init()
    {
		InitGhosts();

        UpdateEpisodeObjects();
    }

    private void InitGhosts()
    {
        for (int i = 0; i < blue_ghosts_positions.Count; ++i)
        {
            GameObject go = Instantiate(p_blue_ghost) as GameObject;
			go.transform.parent = blue_ghosts_positions[i].transform;
			// Each ghost is parented to its anchor and keeps the anchor's x and y, offset by -1 on
			// local z.
			go.transform.localPosition = new Vector3(0, 0, -1.0f);
        }

		for (int i = 0; i < orange_ghosts_positions.Count; ++i)
		{
			GameObject go = Instantiate(p_orange_ghost) as GameObject;
			go.transform.parent = orange_ghosts_positions[i].transform;
			go.transform.localPosition = new Vector3(0, 0, -1.0f);
		}

		for (int i = 0; i < pink_ghosts_positions.Count; ++i)
		{
			GameObject go = Instantiate(p_pink_ghost) as GameObject;
			go.transform.parent = pink_ghosts_positions[i].transform;
			go.transform.localPosition = new Vector3(0, 0, -1.0f);
		}

		for (int i = 0; i < red_ghosts_positions.Count; ++i)
		{
			GameObject go = Instantiate(p_red_ghost) as GameObject;
			go.transform.parent = red_ghosts_positions[i].transform;
			go.transform.localPosition = new Vector3(0, 0, -1.0f);
		}
    }

    void UpdateEpisodeObjects()
    {
        // Every non-null entry is hidden first, so only the entries switched on below stay
        // visible.
        foreach(var go in episodeObjects)
        {
            if (go != null)
                go.SetActive(false);
        }

        if (episodeObjects.Count > 0 && episodeObjects[0] != null)
        {
            episodeObjects[0].SetActive(true);
        }

        bool isCompleted = false;

        // Only episode_1 to episode_8 are handled and other IDs are ignored. If an ID repeats, the
        // later episode's state wins.
        foreach (var episode in Episode.Episodes)
        {
            isCompleted = episode.IsCompleted;

            switch (episode.ID)
            {
                case Episode.eID.episode_1:
                    {
                        if (episodeObjects.Count > 1 && episodeObjects[1] != null)
                        {
                            episodeObjects[1].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_2:
                    { 
                        if (episodeObjects.Count > 2 && episodeObjects[2] != null)
                        {
                            episodeObjects[2].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_3:
                    { 
                        if (episodeObjects.Count > 3 && episodeObjects[3] != null)
                        {
                            episodeObjects[3].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_4:
                    {
                        if (episodeObjects.Count > 4 && episodeObjects[4] != null)
                        {
                            episodeObjects[4].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_5:
                    {
                        if (episodeObjects.Count > 5 && episodeObjects[5] != null)
                        {
                            episodeObjects[5].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_6:
                    { 
                        if (episodeObjects.Count > 6 && episodeObjects[6] != null)
                        {
                            episodeObjects[6].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_7:
                    {
                        if (episodeObjects.Count > 7 && episodeObjects[7] != null)
                        {
                            episodeObjects[7].SetActive(isCompleted);
                        }
                        break;
                    }
                case Episode.eID.episode_8:
                    {
                        if (episodeObjects.Count > 8 && episodeObjects[8] != null)
                        {
                            episodeObjects[8].SetActive(isCompleted);
                        }
                        break;
                    }
            }
        }
	}

    public float[] GetThresholds()
    {
        float[] ret = new float[11];

        // Both indices are clamped to the last checkpoint. With 4 checkpoints and t = 1.25, from =
        // 1, to = 2 and k = 0.25. With t = 3.5, from = to = 3, so the last checkpoint is held.
        int from = Mathf.Min(themeCheckpoints.Count - 1, Mathf.Max(0, (int)t));
        int to   = Mathf.Min(themeCheckpoints.Count - 1, (int)t + 1);

        // For negative t, (int) truncates toward zero and k is negative. Mathf.Lerp clamps k to 0,
        // so any t below 0 yields checkpoint 0.
        float k = t % 1.0f;
        for (int i = 0; i < 11; ++i)
        {
            ret[i] = Mathf.Lerp(themeCheckpoints[from].thresholds[i], themeCheckpoints[to].thresholds[i], k);
        }

        return ret;
    }

    /// <summary>
    /// epId 1 animates t from -1 to 0 and so stays at checkpoint 0. epId 3 blends checkpoint 1 into
    /// checkpoint 2.
    /// </summary>
    public void EnableEpisode(int epId)
    {
        // -2 - first ep is not grey
        t = epId - 2;

        StartCoroutine(EnableEpAnim());
        
    }

    /// <summary>
    /// t rises 0.5 per second, so the blend takes about two seconds. Tiles are updated before each
    /// step, and the loop exits right after the step that reaches end.
    /// </summary>
    IEnumerator EnableEpAnim()
    {
        float end = t + 1.0f;

        while (t < end)
        {
            for (int i = 0; i < mapTiles.Count; ++i)
                mapTiles[i].UpdateVertices(this);

            t += Time.deltaTime * 0.5f;
            yield return null;
        }

        UpdateEpisodeObjects();
    }

    [ContextMenu("Update")]
    public void UpdateGreyness()
    {
        // if t was changed in editor, recalculate tiles
        for (int i = 0; i < mapTiles.Count; ++i)
            mapTiles[i].UpdateVertices(this);
    }

}
