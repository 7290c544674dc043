// Stand-in for Unity UI's VertexHelper, written so that the game's code runs here: it only keeps the mesh.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public sealed class VertexHelper
    {
        private readonly List<Vector3> vertices = new List<Vector3>();
        private readonly List<int> triangles = new List<int>();

        public int currentVertCount
        {
            get { return vertices.Count; }
        }

        public void Clear()
        {
            vertices.Clear();
            triangles.Clear();
        }

        public void AddVert(Vector3 position, Color color, Vector2 uv0)
        {
            vertices.Add(position);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            triangles.AddRange(new[] { idx0, idx1, idx2 });
        }
    }
}
