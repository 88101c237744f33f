using System;
using UnityEngine;
using System.Linq;
using System.IO;

#if !UNITY_EDITOR
#endif

using UnityEngine.XR.iOS;
using System.Runtime.Serialization.Formatters.Binary;

namespace Utils
{
	public static class ObjectSerializationExtension
	{
		
		public static byte[] SerializeToByteArray(this object obj)
		{
			if(obj == null)
				return null;

			var bf = new BinaryFormatter();
			using (var ms = new MemoryStream())
			{
				bf.Serialize(ms, obj);
				return ms.ToArray();
			}
		}
		public static T Deserialize<T>(this byte[] byteArray) where T : class
		{
			if (byteArray == null)
				return null;
			using (var memStream = new MemoryStream())
			{
				var binForm = new BinaryFormatter();
				memStream.Write(byteArray, 0, byteArray.Length);
				memStream.Seek(0, SeekOrigin.Begin);
				var obj = (T)binForm.Deserialize(memStream);
				return obj;
			}
		}
	}
	
	[Serializable]
	public class SerializableVector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public SerializableVector4(float rX, float rY, float rZ, float rW)
		{
			x = rX;
			y = rY;
			z = rZ;
			w = rW;
		}
		public override string ToString()
		{
			return String.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
		}
		
		public static implicit operator Vector4(SerializableVector4 rValue)
		{
			return new Vector4(rValue.x, rValue.y, rValue.z, rValue.w);
		}
		public static implicit operator SerializableVector4(Vector4 rValue)
		{
			return new SerializableVector4(rValue.x, rValue.y, rValue.z, rValue.w);
		}
	}
	
	[Serializable]
	public class serializableUnityARMatrix4x4
	{
		public SerializableVector4 column0;
		public SerializableVector4 column1;
		public SerializableVector4 column2;
		public SerializableVector4 column3;
		
		public serializableUnityARMatrix4x4(SerializableVector4 v0, SerializableVector4 v1, SerializableVector4 v2, SerializableVector4 v3)
		{
			column0 = v0;
			column1 = v1;
			column2 = v2;
			column3 = v3;
		}
		
		
		public static implicit operator serializableUnityARMatrix4x4(UnityARMatrix4x4 rValue)
		{
			return new serializableUnityARMatrix4x4(rValue.column0, rValue.column1, rValue.column2, rValue.column3);
		}
		public static implicit operator UnityARMatrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			return new UnityARMatrix4x4(rValue.column0, rValue.column1, rValue.column2, rValue.column3);
		}
		
		public static implicit operator serializableUnityARMatrix4x4(Matrix4x4 rValue)
		{
			return new serializableUnityARMatrix4x4(rValue.GetColumn(0), rValue.GetColumn(1), rValue.GetColumn(2), rValue.GetColumn(3));
		}
		public static implicit operator Matrix4x4(serializableUnityARMatrix4x4 rValue)
		{
			return new Matrix4x4(rValue.column0, rValue.column1, rValue.column2, rValue.column3);
		}
	}
}
