/*
 * Base effect component with an activeTool flag that restart sets and stop clears; subclasses can
 * override both.
 */
using UnityEngine;

namespace XG.Game.Utils.Component.ForEffect {

    public class EffectTool : MonoBehaviour {
        public bool activeTool = true;

        public virtual void restart() {
            this.activeTool = true;
        }
        public virtual void stop() {
            this.activeTool = false;
        }
    }

}
