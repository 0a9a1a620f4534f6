/*
 * Draws one mission tile. Init stores the mission, reads its completion state once, and then sets
 * the count label, the background and an emblem from that cached value.
 */
using UnityEngine;

public class MissionTaskGUI : MonoBehaviour
{
    public PackedSprite ps_bgr_completed;
    public PackedSprite ps_bgr_notcompleted;

    public SpriteText lbl_count;

    public GameObject p_go_stars;
    public GameObject p_go_keys;
    public GameObject p_go_cherry;
    public GameObject p_go_orange;
    public GameObject p_go_banana;

    Mission _mission = null;
    bool _completed = false;


    public void Init(Mission m)
    {
        _mission = m;

        // Cached here; later progress is not shown until Init is called again.
        _completed = _mission.IsCompleted();

        InitLabels();
        InitButtons();
        InitBgr();
        InitTasks();
    }

    void InitLabels()
    {
        lbl_count.SetColor(Util.HexToColor(_completed ? "00FF00" : "FF8E00"));
        // The actual count is capped at the target, so 7 of 5 reads "5 / 5".
        lbl_count.SetText(Mathf.Min(_mission.ActualCount, _mission.TargetCount) + " / " + _mission.TargetCount);
    }

    void InitButtons()
    {
        
    }

    void InitBgr()
    {
        ps_bgr_completed.gameObject.SetActive(_completed);
        ps_bgr_notcompleted.gameObject.SetActive(!_completed);
    }

    void InitTasks()
    {
        GameObject go = null;

        // An event with no case below leaves go null, and no emblem is created.
        switch (_mission.Event)
        {
            case MissionSystem.eMissionEvent.collect_stars: 
                go = p_go_stars; 
                break;

            case MissionSystem.eMissionEvent.collect_keys: 
                go = p_go_keys; 
                break;
			
			case MissionSystem.eMissionEvent.collect_cherry_item: 
                go = p_go_cherry; 
                break;

			case MissionSystem.eMissionEvent.collect_orange: 
                go = p_go_orange; 
                break;

			case MissionSystem.eMissionEvent.collect_banana: 
                go = p_go_banana; 
                break;
        }

        if (go != null)
        {
            var emblem = Instantiate(go) as GameObject;

            emblem.transform.parent = transform;
            // The emblem is parented to the tile at its origin, with z = -2 relative to the tile.
            emblem.transform.localPosition = new Vector3(0.0f, 0.0f, -2.0f);
        }
    }
}
