/*
 * Shows the player's own picture on the map and slides it between two points. PlayAnim stores the
 * endpoints, and Update moves toward the target over two seconds, then starts the end callback as
 * a coroutine.
 */
using UnityEngine;
using System.Collections;
using ZenraTra;

public class MapUserMeGUI : MonoBehaviour
{
	public UIButton btn_pic;
	public UIButton btn_pic_me;
	
	float _progress = 0.0f;
	Vector3 _fromPos = Vector3.zero;
	Vector3 _toPos = Vector3.zero;
	
	public delegate IEnumerator dOnEndAnim();
	public dOnEndAnim _onEndAnim = null;
	
	// Use this for initialization
	public void Init () {
		InitButtons();
	}
	
	// Update is called once per frame
	void Update () {
		// A zero vector means idle, so a slide that starts or ends exactly at the origin never
		// runs.
		if(_fromPos != Vector3.zero && _toPos != Vector3.zero)
		{
			if(_progress >= 1.0f)
			{
				_progress = 1.0f;
			}
			
			transform.position = Vector3.Lerp(_fromPos, _toPos, _progress);
			
			if(_progress == 1.0f)
			{
				_fromPos = Vector3.zero;
				_toPos = Vector3.zero;
				
				_progress = 0.0f;
				
				if(_onEndAnim != null)
				{
					StartCoroutine(_onEndAnim());
				}
			}
			else
			{
				// Adding half of deltaTime each frame makes the whole slide last two seconds.
				_progress += Time.deltaTime / 2.0f;
			}
		}
	}

	void InitButtons()
	{
		// The social photo is shown when one is available; otherwise the default picture button is
		// shown instead.
		if(PluginManager.social != null && 
			PluginManager.social.GetMe() != null && 
			PluginManager.social.GetMe().photo != null)
		{
			btn_pic.gameObject.SetActive(true);
			btn_pic_me.gameObject.SetActive(false);
			
			btn_pic.renderer.material.mainTexture = PluginManager.social.GetMe().photo;
			btn_pic.SetUVs(new Rect(0, 0, 1, 1));
		}
		else
		{
			btn_pic.gameObject.SetActive(false);
			btn_pic_me.gameObject.SetActive(true);
		}
	}
	
	public void PlayAnim(Vector3 fromPos, Vector3 toPos, dOnEndAnim onEndAnim)
	{
		_fromPos = fromPos;
		_toPos = toPos;
		_progress = 0.0f;
		_onEndAnim = onEndAnim;
	}
	
	public void RefreshPics()
	{		
		InitButtons();
	}	
}
