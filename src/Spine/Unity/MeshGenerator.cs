using UnityEngine;

using Spine;

namespace Spine.Unity {
	/// <summary>
	/// The struct is passed by value: array contents can be edited, but assigning vertexCount does
	/// not reach the caller.
	/// </summary>
	public delegate void MeshGeneratorDelegate (MeshGeneratorBuffers buffers);

	/// <summary>Buffers used internally by a <see cref="MeshGenerator"/>.</summary>
	public struct MeshGeneratorBuffers {
		/// <summary>
		/// The number of valid entries. Read buffers only up to this count.
		/// </summary>
		public int vertexCount;

		/// <summary>Local space vertex positions. Pooled buffers may have larger capacity than necessary.</summary>
		public Vector3[] vertexBuffer;

		/// <summary>Uv texture coordinates for each vertex. Pooled buffers may have larger capacity than necessary.</summary>
		public Vector2[] uvBuffer;

		/// <summary>Color for each vertex. Colors appear as float packed as bytes on the mesh. Pooled buffers may have larger capacity than necessary.</summary>
		public Color32[] colorBuffer;

		/// <summary>Wrapped <see cref="Spine.Unity.MeshGenerator"/> reference.</summary>
		public MeshGenerator meshGenerator;
	}
}
