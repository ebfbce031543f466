/*
 * Observer interface, refreshed by an IObservable with an integer id, reporting its ObserverType.
 */
using UnityEngine;

public interface IObserver {

	ObserverType GetType();
	void Refresh(IObservable obs,int id);
}
