/*
 * Runs the level editor's camera-setup panel. Start hooks up the two buttons, hides the shot
 * button and places the panel from the GUI camera's view size. OK saves and clears whichever
 * camera-setup mode instance exists, restores the default editor mode and switches the editor back
 * to the level settings view. SaveScreenshot is started by the shot button or by Shot. It prepares
 * the shot, hides the GUI camera, sizes the level camera to the level height and writes a 1600x900
 * PNG named after the level id. When shotAllLevels is set it closes the panel and loads the next
 * level.
 */
using UnityEngine;
using System.Collections;
using ZenraTra;

public class CameraSetupGUI : MonoBehaviour
{
    public UIButton btn_OK;
	public UIButton btn_Shot;

	void Start()
    {
        btn_OK.SetInputDelegate(OnBtn_OK_Input);
		btn_Shot.SetInputDelegate(OnBtn_Shot_Input);
		btn_Shot.gameObject.SetActive(false);

		Vector3 pos = transform.position;
		// An orthographic size is half the view height, so y becomes the top edge and x the left
		// edge. For a 16:9 screen with size 450 that gives (-800, 450).
		pos.y = LevelEditorLogic.instance.GUICamera.orthographicSize;
		pos.x = -((float)Screen.width / (float)Screen.height) * pos.y;

		// Pushes the panel 50 units further left and up, so the 16:9, size 450 case ends at (-850,
		// 500).
		pos.x = pos.x - 50;
		pos.y = pos.y + 50;
		transform.position = pos;

	}

    private void Close()
    {
        // LEM_CameraSetup wins when both instances exist. If neither exists, nothing is saved, but
        // the editor views are still switched back.
        if (LEM_CameraSetup.instance != null)
        {
            LEM_CameraSetup.instance.Save();
            LEM_CameraSetup.instance.CleanCorners();
        }
        else if(LEM_CameraSetupSmooth.instance != null)
		{
			LEM_CameraSetupSmooth.instance.Save();
			LEM_CameraSetupSmooth.instance.CleanCorners();
		}

		LevelEditorLogic.instance.RestoreDefaultLEM();
        LevelEditorLogic.instance.cameraSetupGUI.gameObject.SetActive(false);

        LevelEditorLogic.instance.levelSettingsGUI.gameObject.SetActive(true);

        LevelEditorLogic.instance.LEM_container.gameObject.SetActive(true);
        LevelEditorLogic.instance.inputEater.gameObject.SetActive(true);

        LevelEditorLogic.instance.cameraSetupPlane.SetActive(false);
    }

    void OnBtn_OK_Input(ref POINTER_INFO ptr)
    {
        switch (ptr.evt)
        {
            case POINTER_INFO.INPUT_EVENT.RELEASE:
            case POINTER_INFO.INPUT_EVENT.TAP:
                // A pointer event on a button whose release is disabled is dropped, so Close is
                // not reached.
                if (!((UIButton) ptr.targetObj).IsReleaseEnabled)
                    return;

                Close();

                break;
        }
    }

	void OnBtn_Shot_Input(ref POINTER_INFO ptr)
	{
		switch (ptr.evt)
		{
		case POINTER_INFO.INPUT_EVENT.TAP:
			StartCoroutine(SaveScreenshot());
			break;
		}
	}

	public void Shot()
	{
		StartCoroutine(SaveScreenshot());
	}



    IEnumerator SaveScreenshot()
    {
        // The same instance choice as in Close, except that a missing LEM_CameraSetup always falls
        // to the smooth variant, and DeinitShot below mirrors it.
        if (LEM_CameraSetup.instance != null)
        {
            LEM_CameraSetup.instance.InitShot();
        }
        else
        {
            LEM_CameraSetupSmooth.instance.InitShot();
        }

        LevelEditorLogic.instance.GUICamera.enabled = false;

        // Sizes the view to half of height plus one blocks. A level 17 blocks high with blockSize
        // 10 gives (17 + 1) * 10 / 2 = 90.
        LevelEditorLogic.instance.levelCamera.orthographicSize = (LevelEditorLogic.instance.loadedLevel.height + 1) * Level.blockSize / 2;

        // ReadPixels copies from the current render target, so it waits out two frame ends so that
        // the hidden GUI and the new camera size are already drawn when the pixels are read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Texture2D newTex = new Texture2D(1600, 900, TextureFormat.ARGB32, false, false);
        // Copies the 1600x900 region from the screen's bottom-left corner into the texture at (0,
        // 0).
        newTex.ReadPixels(new Rect(0,0,1600, 900), 0 , 0);
        newTex.Apply();

        byte[] bytes = newTex.EncodeToPNG();
        // The path sits beside the data folder, for example LevelShots/ID_12.png for level id 12.
        System.IO.File.WriteAllBytes(Application.dataPath + "/../LevelShots/ID_" + LevelEditorLogic.instance.loadedLevel.id.ToString() + ".png", bytes);

        yield return new WaitForSeconds(2);

        LevelEditorLogic.instance.GUICamera.enabled = true;
     

        if (LEM_CameraSetup.instance != null)
        {
            LEM_CameraSetup.instance.DeinitShot();
        }
        else
        {
            LEM_CameraSetupSmooth.instance.DeinitShot();
        }

        // Batch mode waits one frame and then closes this panel and the settings panel. It
        // advances shotCurrentLevel by one and loads that level, so each shot leads to the next
        // level.
        if (LevelEditorLogic.shotAllLevels)
        {
            yield return 0;
            Close();
            LevelEditorLogic.instance.levelSettingsGUI.Close();
            Resources.UnloadUnusedAssets();
            LevelEditorLogic.shotCurrentLevel++;
            LevelEditorLogic.instance.LoadLevelForEditing(LevelEditorLogic.shotCurrentLevel);

        }
    
    }
}
