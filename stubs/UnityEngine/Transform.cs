// Stand-in for the Unity engine's Transform and RectTransform: local values, with world values
// computed through the parent chain. Not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the local values.</summary>
		public Transform parent { get { return parentTransform; } set { SetParent(value, false); } }

		/// <summary>
		/// Assigning parent passes false here, which keeps the local values; Unity's parent setter
		/// keeps the world position instead.
		/// </summary>
		public void SetParent(Transform value, bool worldPositionStays)
		{
			Vector3 p = position;
			Quaternion r = rotation;
			parentTransform?.children.Remove(this);
			parentTransform = value;
			value?.children.Add(this);
			// Only position and rotation are restored; Unity also adjusts localScale to keep the
			// world scale.
			if (worldPositionStays)
			{
				position = p;
				rotation = r;
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
			set { rotation = Quaternion.LookRotation(value); }
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(localRotation) * ((parentTransform == null ? p : parentTransform.InverseTransformPoint(p)) - localPosition);
			return new Vector3(Divide(v.x, localScale.x), Divide(v.y, localScale.y), Divide(v.z, localScale.z));
		}

		static float Divide(float a, float b) { return b == 0 ? 0 : a / b; }

		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		/// <summary>Finds a child by name; "a/b" goes down the path.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition;
	}
}
