namespace LitJson {

	// Keeps track of the system state while reading JSON. This is
	// used in a stack, so nested object and arrays are considered.
	internal enum Condition {
		/// <summary>
		/// Values stacked one per nesting level during reading.
		/// </summary>
		InArray,
		InObject,
		NotAProperty,
		Property,
		Value
	}
}
