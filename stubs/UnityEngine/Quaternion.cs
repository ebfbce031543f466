// Stand-in for Unity's Quaternion (UnityEngine engine): rotations, Euler angles in degrees (Z, then X, then Y).
using System;

namespace UnityEngine
{
	public struct Quaternion
	{
		const float Deg2Rad = (float)(Math.PI / 180.0);
		const float Rad2Deg = (float)(180.0 / Math.PI);

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public static Quaternion Euler(Vector3 euler)
		{
			Quaternion qx = Axis(new Vector3(1f, 0f, 0f), euler.x);
			Quaternion qy = Axis(new Vector3(0f, 1f, 0f), euler.y);
			Quaternion qz = Axis(new Vector3(0f, 0f, 1f), euler.z);
			return qy * qx * qz;
		}

		static Quaternion Axis(Vector3 axis, float degrees)
		{
			float h = degrees * Deg2Rad * 0.5f;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}

		public Vector3 eulerAngles
		{
			get
			{
				Vector3 f = this * new Vector3(0f, 0f, 1f);
				Vector3 u = this * new Vector3(0f, 1f, 0f);
				Vector3 r = this * new Vector3(1f, 0f, 0f);
				float sx = Math.Max(-1f, Math.Min(1f, -f.y));
				float ex = (float)Math.Asin(sx);
				float ey;
				float ez;
				if (Math.Abs(sx) < 0.9999f)
				{
					ey = (float)Math.Atan2(f.x, f.z);
					ez = (float)Math.Atan2(r.y, u.y);
				}
				else
				{
					ey = (float)Math.Atan2(-r.z, r.x);
					ez = 0f;
				}
				return new Vector3(Wrap(ex * Rad2Deg), Wrap(ey * Rad2Deg), Wrap(ez * Rad2Deg));
			}
		}

		static float Wrap(float degrees)
		{
			degrees %= 360f;
			if (degrees < 0f)
			{
				degrees += 360f;
			}
			return degrees;
		}

		public static Quaternion Inverse(Quaternion q)
		{
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			if (n <= 0f)
			{
				return identity;
			}
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			float tx = 2f * (q.y * v.z - q.z * v.y);
			float ty = 2f * (q.z * v.x - q.x * v.z);
			float tz = 2f * (q.x * v.y - q.y * v.x);
			return new Vector3(
				v.x + q.w * tx + (q.y * tz - q.z * ty),
				v.y + q.w * ty + (q.z * tx - q.x * tz),
				v.z + q.w * tz + (q.x * ty - q.y * tx));
		}
	}
}
