// Stand-in for Mono's AOT.MonoPInvokeCallbackAttribute: marks a static method handed to native code as a callback.
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public Type DelegateType;

		public MonoPInvokeCallbackAttribute(Type type)
		{
			DelegateType = type;
		}
	}
}
