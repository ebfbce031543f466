// Stand-in for Unity's AndroidJavaClass and AndroidJavaObject (UnityEngine engine): no Java here; each call writes one log line and returns the type's default.
using System;
using System.Text;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		protected readonly string javaName;
		bool disposed;

		internal AndroidJavaObject(string javaName)
		{
			this.javaName = javaName;
		}

		void Log(string member, object[] args)
		{
			if (disposed)
			{
				throw new ObjectDisposedException(javaName);
			}
			StringBuilder sb = new StringBuilder("android: ");
			sb.Append(javaName).Append('.').Append(member);
			if (args != null)
			{
				sb.Append('(');
				for (int i = 0; i < args.Length; i++)
				{
					if (i > 0)
					{
						sb.Append(", ");
					}
					sb.Append(args[i] == null ? "null" : args[i].ToString());
				}
				sb.Append(')');
			}
			Console.WriteLine(sb.ToString());
		}

		static T Result<T>(string member)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
			{
				return (T)(object)new AndroidJavaObject(member);
			}
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return Result<T>(methodName);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Log(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			Log(methodName, args);
			return Result<T>(methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			Log(fieldName, null);
			return Result<T>(fieldName);
		}

		public void Dispose()
		{
			disposed = true;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
