/*
 * List-based, cloneable priority queue interface with push, pop, peek and index-based Update
 * operations.
 */
using System;
using System.Collections;

public interface IPriorityQueue : IList, ICloneable {

	int Push(object O);
	
	object Pop();
	
	object Peek();
	
	void Update(int i);
}
