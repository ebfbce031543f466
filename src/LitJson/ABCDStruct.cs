/*
 * Internal value type holding four unsigned 32-bit integers named A, B, C and D.
 */
namespace LitJson {
	internal struct ABCDStruct {
		public uint A, B, C, D;
	}
}
