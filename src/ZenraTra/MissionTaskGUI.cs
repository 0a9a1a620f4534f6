/*
 * Renders one mission tile. Init caches the mission and whether it is completed, then sets a green
 * or orange progress count, shows either the completed or the not-completed background, and adds
 * an icon chosen by the mission's event.
 */
using UnityEngine;
using ZenraTra;

namespace ZenraTra
{
	public class MissionTaskGUI : MonoBehaviour
	{
		// Background
		public PackedSprite ps_bgr_completed; // 8; bgr graph in the background
		public PackedSprite ps_bgr_notcompleted; // 8; bgr graph in the background
		
		public SpriteText lbl_count;
		
		public GameObject p_go_stars;
		public GameObject p_go_keys;
		public GameObject p_go_cherry;
		public GameObject p_go_orange;
		public GameObject p_go_banana;
		
		private Mission _mission;
		private bool _completed;
		
		public void Init(Mission m)
		{
			_mission = m;
			_completed = _mission.IsCompleted();
			
			InitLabels();
			InitButtons();
			InitBgr();
			
			InitTasks();
		}
		
		private void InitLabels()
		{
			lbl_count.SetColor(Util.HexToColor(_completed ? "00FF00" : "FF8E00"));

			// ActualCount is capped at the target, so 7 collected out of 5 reads "5 / 5".
			lbl_count.SetText(Mathf.Min(_mission.ActualCount, _mission.TargetCount) + " / " + _mission.TargetCount);
		}
		
		private void InitButtons()
		{
		}
		
		private void InitBgr()
		{
			ps_bgr_completed.gameObject.SetActive(_completed);
			ps_bgr_notcompleted.gameObject.SetActive(!_completed);
		}
		
		private void InitTasks()
		{
			GameObject taskObject = null;
			
			// Only the five collect events have icons; any other event leaves taskObject null and
			// no icon is added.
			switch(_mission.Event)
			{
				case MissionSystem.eMissionEvent.collect_stars: taskObject = p_go_stars; break;
				case MissionSystem.eMissionEvent.collect_keys: taskObject = p_go_keys; break;
				case MissionSystem.eMissionEvent.collect_cherry_item: taskObject = p_go_cherry; break;
				case MissionSystem.eMissionEvent.collect_orange: taskObject = p_go_orange; break;
				case MissionSystem.eMissionEvent.collect_banana: taskObject = p_go_banana; break;
			}
			
			if (taskObject != null)
			{
				// The icon is parented to this tile at its centre, at z -2.
				GameObject go = Instantiate(taskObject) as GameObject;
				go.transform.parent = this.transform;
				go.transform.localPosition = new Vector3(0f, 0f, -2f);
			}
		}
	}
}
