/*
 * Puts a freshly placed pickable object into the picked state so that it does not offer a harvest
 * at once.
 */
using UnityEngine;

namespace Brew {
    public class SpawnPicked : MonoBehaviour {
        public void Awake() {
            ZNetView zNetView = GetComponent<ZNetView>();
            if (zNetView == null) return;
            ZDO zdo = zNetView.GetZDO();
            if (zdo == null) {
                return;
            }
            // A picked time of zero means it has never been picked.
            if (zdo.GetLong(ZDOVars.s_pickedTime) == 0) {
                Pickable pickable = GetComponent<Pickable>();
                if (pickable != null) {
                    pickable.SetPicked(true);
                }
            }
        }
    }
}
