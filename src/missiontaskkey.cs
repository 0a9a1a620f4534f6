/*
 * Level pickup for a mission task key: it scales like other elements, removes itself during play
 * when the current map's key is already completed, and on pickup detaches and plays its flare
 * before destroying it.
 */
using ZenraTra;
using UnityEngine;

public class MissionTaskKey : LevelElement
{

    public Animation flare;

    public override void Init()
    {
        base.Init();

        // In the level editor the key always stays, whatever the player's progress.
        if (LevelEditorLogic.instance != null)
        {
            return;
        }

        if (User.IsKeyCompletedInLevel(CGame.gameMode.LevelSaveData.mapIndex))
        {
            Destroy(gameObject);
        }
    }

    public override void SetEditorMode()
    {
        if (colliderContainer != null)
        {
            Destroy(colliderContainer);
        }
    }

    public override bool AllowOnSameTile(LevelElement.eElementType eType)
    {
        // prototype
        var type = ZenraTra.Storage.Instance.GetLevelElementByType(eType).GetType();
        // The prototype for eType is compared by runtime class, so a second key of the same class
        // cannot share the tile.
        if (type == GetType())
        {
            return false;
        }
        return true;
    }

    public void PlayPickupAnim()
    {
        // Unparented so the flare keeps playing if the key is destroyed; the flare is removed 1.5
        // s later.
        flare.transform.parent = null;
        flare.renderer.enabled = true;
        flare.animation.Play();
        Destroy(flare.gameObject, 1.5f);
    }
}
