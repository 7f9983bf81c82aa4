// Stand-in of the Unity engine (physics): box colliders, rays and a character controller that stands on what it
// reaches below. It simulates no full physics.
using System;

namespace UnityEngine
{
	public class Collider : Component { public bool enabled = true; }
	public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
	public struct Ray { public Vector3 origin, direction; public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; } }
	public struct RaycastHit { public Vector3 point, normal; public float distance; public Collider collider; public Transform transform => collider ? collider.transform : null; }
	public class ControllerColliderHit { public Collider collider; public Vector3 point, normal; public Transform transform => collider.transform; }

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
		public static int NameToLayer(string layerName) => Array.IndexOf(Engine.layers, layerName);
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, ~4);
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) => Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			direction = direction.normalized;
			// Only enabled BoxColliders are tested; Unity's casts also hit other collider types.
			foreach (var c in Object.FindObjectsOfType<BoxCollider>())
				if (c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Hit(c, origin, direction, out float t, out Vector3 n) && t <= maxDistance)
				{
					maxDistance = t;
					hitInfo = new RaycastHit { point = origin + direction * t, normal = n, distance = t, collider = c };
				}
			return hitInfo.collider;
		}

		// Slab test in the box's own space, where a world unit along the ray stays one step of t.
		static bool Hit(BoxCollider c, Vector3 origin, Vector3 direction, out float near, out Vector3 normal)
		{
			var tr = c.transform;
			Vector3 o = tr.InverseTransformPoint(origin) - c.center, d = tr.InverseTransformPoint(origin + direction) - c.center - o;
			float[] O = { o.x, o.y, o.z }, D = { d.x, d.y, d.z }, H = { c.size.x / 2, c.size.y / 2, c.size.z / 2 };
			float far = float.PositiveInfinity;
			near = float.NegativeInfinity;
			int axis = 0;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(D[i]) < 1e-8f) { if (Math.Abs(O[i]) > H[i]) { normal = default; return false; } continue; }
				float a = (-H[i] - O[i]) / D[i], b = (H[i] - O[i]) / D[i];
				if (a > b) (a, b) = (b, a);
				if (a > near) { near = a; axis = i; }
				far = Math.Min(far, b);
			}
			var s = tr.lossyScale;
			float sign = -Math.Sign(D[axis]);
			normal = (tr.rotation * new Vector3(axis == 0 ? sign / s.x : 0, axis == 1 ? sign / s.y : 0, axis == 2 ? sign / s.z : 0)).normalized;
			return near >= 0 && near <= far;
		}
	}

	public class CharacterController : Collider
	{
		public bool isGrounded { get; private set; }
		/// <summary>
		/// Moves by the whole motion, never blocked sideways, then lands on the first box surface
		/// found from 0.5 above the higher height down to 0.05 below the new one, reporting only
		/// that hit; Unity's Move slides along colliders and reports each one touched.
		/// </summary>
		public void Move(Vector3 motion)
		{
			Vector3 old = transform.position, p = old + motion;
			var from = new Vector3(p.x, Mathf.Max(old.y, p.y) + 0.5f, p.z);
			isGrounded = Physics.Raycast(from, -Vector3.up, out var hit, from.y - p.y + 0.05f, ~4);
			if (isGrounded) p.y = hit.point.y;
			transform.position = p;
			if (isGrounded) Engine.Send(gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = hit.collider, point = hit.point, normal = hit.normal });
		}
	}
}
