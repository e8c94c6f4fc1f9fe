using UnityEngine;

namespace Lanretor.Util
{
	/// <summary>
	/// A manager of which the scene holds one. Instance finds it lazily (a subclass counts) and reads
	/// null once it is destroyed; it never creates one.
	/// </summary>
	public abstract class SingletonBehaviour<T> : BaseBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		public static T Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		public static bool HasInstance
		{
			get { return Instance != null; }
		}

		/// <summary>
		/// The registered instance runs SingleAwake; any other instance destroys its own GameObject.
		/// </summary>
		protected virtual void Awake()
		{
			if (Instance == this)
			{
				SingleAwake();
			}
			else
			{
				Destroy(gameObject);
			}
		}

		protected virtual void SingleAwake()
		{
		}
	}
}
