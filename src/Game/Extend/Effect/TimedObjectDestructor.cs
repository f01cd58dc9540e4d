using UnityEngine;

namespace Game.Extend.Effect
{
	/// <summary>
	/// This script destroys the game object it's attached to after timeOut seconds
	/// </summary>
	class TimedObjectDestructor : MonoBehaviour
	{
		public float timeOut = 1.0f;
		public bool detachChildren = false;

		void Awake()
		{
			Invoke("DestroyNow", timeOut);
		}
		// Use this for initialization
		void Start()
		{
		}

		// Update is called once per frame
		void Update()
		{
		}

		void DestroyNow()
		{
			if (detachChildren)
			{
				transform.DetachChildren();
			}
			DestroyObject(gameObject);
		}
	}
}
