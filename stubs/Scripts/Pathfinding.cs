// Stand-in for the pathfinding package's Seeker, Path and Pathfinding.Util.Guid (not the real
// package): the Seeker runs a plain A* over a grid of 1-unit cells on the plane of the start.
using System.Collections.Generic;
using Pathfinding.Util;
using UnityEngine;

namespace Pathfinding {
	public delegate void OnPathDelegate(Path p);

	public class Path {
		public bool error;
		public List<Vector3> vectorPath = new List<Vector3>();
		public Path next;
		public OnPathDelegate callback;
	}

	/// <summary>
	/// StartPath finds the path at once and pushes it on a LockFreeStack; the next Update pops the
	/// finished paths and hands each to its callback.
	/// </summary>
	public class Seeker : MonoBehaviour {
		public OnPathDelegate pathCallback;
		private LockFreeStack finished = new LockFreeStack();

		/// <summary>
		/// Cell (0, 0) is centred on start, and the grid spans the box around start and end grown by
		/// 30 units. A cell is blocked where a fixed collider (no Rigidbody, no CharacterController:
		/// bodies that move are not walls), not a trigger and not of this object, stands at the start's
		/// height, grown by the seeker's own half width so its body keeps clear of the box. vectorPath
		/// holds the cell centres from start, then the exact end; error when no path leads there.
		/// </summary>
		public void StartPath(Vector3 start, Vector3 end, OnPathDelegate callback) {
			Path p = new Path();
			p.callback = callback;
			int ei = (int)System.Math.Round(end.x - start.x), ej = (int)System.Math.Round(end.z - start.z);
			int i0 = Mathf.Min(0, ei) - 30, j0 = Mathf.Min(0, ej) - 30;
			int w = Mathf.Abs(ei) + 61, h = Mathf.Abs(ej) + 61;
			int first = -i0 - j0 * w, goal = ei - i0 + (ej - j0) * w;
			bool[] blocked = new bool[w * h];
			Vector3 grow = new Vector3(collider.size.x, 0, collider.size.z) / 2;
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)) as Collider[]) {
				if (!c.enabled || c.isTrigger || c is CharacterController || c.GetComponent<Rigidbody>() != null || IsOwn(c.transform))
					continue;
				Vector3 min = c.transform.position + c.center - c.size / 2 - grow, max = min + c.size + grow * 2;
				// A box wholly below the start's height, like the ground, or wholly above it blocks nothing.
				if (min.y > start.y || max.y <= start.y)
					continue;
				int ia = Mathf.Max(0, (int)System.Math.Floor(min.x - start.x + 0.5f) - i0);
				int ib = Mathf.Min(w - 1, (int)System.Math.Ceiling(max.x - start.x - 0.5f) - i0);
				int ja = Mathf.Max(0, (int)System.Math.Floor(min.z - start.z + 0.5f) - j0);
				int jb = Mathf.Min(h - 1, (int)System.Math.Ceiling(max.z - start.z - 0.5f) - j0);
				for (int i = ia; i <= ib; i++)
					for (int j = ja; j <= jb; j++)
						blocked[i + j * w] = true;
			}
			blocked[first] = false;

			float[] g = new float[w * h];
			int[] came = new int[w * h];
			bool[] closed = new bool[w * h];
			for (int n = 0; n < g.Length; n++)
				g[n] = float.MaxValue;
			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			g[first] = 0;
			open.Enqueue(first, 0);
			while (open.Count > 0) {
				int n = open.Dequeue();
				if (n == goal)
					break;
				if (closed[n])
					continue;
				closed[n] = true;
				int x = n % w, z = n / w;
				for (int dx = -1; dx <= 1; dx++) {
					for (int dz = -1; dz <= 1; dz++) {
						int nx = x + dx, nz = z + dz, m = nx + nz * w;
						// A diagonal step may not cut the corner of a blocked cell.
						if ((dx == 0 && dz == 0) || nx < 0 || nz < 0 || nx >= w || nz >= h || blocked[m] || blocked[nx + z * w] || blocked[x + nz * w])
							continue;
						float cost = g[n] + (dx != 0 && dz != 0 ? 1.41421356f : 1f);
						if (cost < g[m]) {
							g[m] = cost;
							came[m] = n;
							int ax = Mathf.Abs(goal % w - nx), az = Mathf.Abs(goal / w - nz);
							open.Enqueue(m, cost + Mathf.Max(ax, az) + 0.41421356f * Mathf.Min(ax, az));
						}
					}
				}
			}
			if (g[goal] == float.MaxValue) {
				p.error = true;
			} else {
				for (int n = goal; n != first; n = came[n])
					p.vectorPath.Add(new Vector3(start.x + n % w + i0, start.y, start.z + n / w + j0));
				p.vectorPath.Add(start);
				p.vectorPath.Reverse();
				p.vectorPath.Add(end);
			}
			finished.Push(p);
		}

		bool IsOwn(Transform t) {
			for (; t != null; t = t.parent) {
				if (t == transform)
					return true;
			}
			return false;
		}

		void Update() {
			List<Path> paths = new List<Path>();
			for (Path p = finished.PopAll(); p != null; p = p.next)
				paths.Insert(0, p);
			foreach (Path p in paths) {
				if (p.callback != null)
					p.callback(p);
			}
		}
	}
}

namespace Pathfinding.Util {
	/// <summary>
	/// The framework's Guid makes the text; this name keeps the package's callers as they are.
	/// </summary>
	public static class Guid {
		public static System.Guid NewGuid() {
			return System.Guid.NewGuid();
		}
	}
}
