/*
 * Subject interface that lets IObserver objects register and unregister themselves.
 */
using UnityEngine;

public interface IObservable {

	void Register(IObserver obj);
	void Unregister(IObserver obj);
}
