// Stand-in for the Vectrosity line-drawing plug-in: each line drawn and not yet destroyed is kept with its points as drawn, for the host to show.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine {
		public static Dictionary<VectorLine, Vector2[]> drawn = new Dictionary<VectorLine, Vector2[]> ();

		public Vector2[] points2;
		public float lineWidth;
		public float capLength;
		public float textureScale;

		/// <summary>
		/// Name, color and material go unused, unlike Vectrosity.
		/// </summary>
		public VectorLine (string name, Vector2[] points, Color color, Material material, float width) {
			points2 = points;
			lineWidth = width;
		}

		public static VectorLine SetLine (Color color, Vector2[] points) {
			VectorLine line = new VectorLine ("Line", points, color, null, 1);
			line.Draw ();
			return line;
		}

		public void Draw () {
			drawn [this] = (Vector2[])points2.Clone ();
		}

		public static void Destroy (ref VectorLine line) {
			drawn.Remove (line);
			line = null;
		}
	}
}
