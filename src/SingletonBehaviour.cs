/*
 * Caches one found object of type T, searching again whenever the cache is null.
 */
using UnityEngine;

public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour {

	protected static T instance_;
	public static T instance { get { return instance_ = (instance_ == null) ? (T)FindObjectOfType(typeof(T)) : instance_; } }

}
