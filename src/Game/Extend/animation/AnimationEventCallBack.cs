/*
 * Relays animation events to code. Each public method invokes the Action assigned to its matching
 * field, passing the event's argument. If the field is null, the event does nothing.
 */
using UnityEngine;
using System;

namespace Game.Extend.animation
{
    public class AnimationEventCallBack : MonoBehaviour
    {
        public Action VoidCallBackAction;

        public void VoidCallBackFun()
        {
            if (VoidCallBackAction != null)
                VoidCallBackAction();
        }

        public Action<int> IntCallBackAction;

        public void IntCallBackFun(int value)
        {
            if (IntCallBackAction != null)
                IntCallBackAction(value);
        }

        public Action<string> StringCallBackAction;

        public void StringCallBackFun(string value)
        {
            if (StringCallBackAction != null)
                StringCallBackAction(value);
        }
    }
}
