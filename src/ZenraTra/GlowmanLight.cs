/*
 * Keeps this light at the tracked character's x and y, with a fixed z of -210 and no rotation, and
 * destroys the light once that character's object is inactive in the hierarchy.
 */
using UnityEngine;

namespace ZenraTra {
    public class GlowmanLight : MonoBehaviour {
        public Character glowman;
        
        void Update() {
            if(glowman != null) {
                Vector3 pos = glowman.transform.position;
                pos.z = -210;
                transform.position = pos;
                transform.rotation = Quaternion.identity;
                if(!glowman.gameObject.activeInHierarchy) {
                    Destroy(gameObject);
                }
            }
        }
    }
}
