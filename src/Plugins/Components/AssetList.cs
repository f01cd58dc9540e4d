/*
 * Unity component that exposes a public object array, serialized on its GameObject.
 */
using System;
using UnityEngine;

namespace Plugins.Components
{
    public class AssetList : MonoBehaviour {
        public UnityEngine.Object[] list;
    }
}
