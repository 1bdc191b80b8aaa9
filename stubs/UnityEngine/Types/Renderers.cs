// Stand-in for Unity's Renderer, MeshRenderer, MeshFilter, LineRenderer and ParticleSystem: state holders, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        int instancedBy;

        // As in Unity, .material gives this renderer its own copy of the shared material on first use.
        public Material material
        {
            get
            {
                if (instancedBy != GetInstanceID())
                {
                    sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    instancedBy = GetInstanceID();
                }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instancedBy = GetInstanceID(); }
        }

        /// <summary>
        /// Holds only one material: the getter wraps it in a one-element array and the setter keeps
        /// only the first, unlike Unity, which keeps all of them.
        /// </summary>
        public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }
        public Material[] sharedMaterials { get => new[] { sharedMaterial }; set => sharedMaterial = value.Length > 0 ? value[0] : null; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        int instancedBy;

        // As in Unity, .mesh gives this filter its own copy of the shared mesh on first use.
        public Mesh mesh
        {
            get
            {
                if (instancedBy != GetInstanceID())
                {
                    sharedMesh = sharedMesh != null ? new Mesh(sharedMesh) : new Mesh();
                    instancedBy = GetInstanceID();
                }
                return sharedMesh;
            }
            set { sharedMesh = value; instancedBy = GetInstanceID(); }
        }
    }

    public class LineRenderer : Renderer
    {
        public List<Vector3> positions = new List<Vector3>();
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => positions.Count;
            set
            {
                while (positions.Count < value) positions.Add(Vector3.zero);
                if (positions.Count > value) positions.RemoveRange(value, positions.Count - value);
            }
        }

        public void SetVertexCount(int count) { positionCount = count; }

        public void SetPosition(int index, Vector3 position)
        {
            // An index past the end grows the list here, unlike Unity, which reports an
            // out-of-bounds error.
            if (index >= positions.Count) positionCount = index + 1;
            positions[index] = position;
        }

        public void SetPositions(Vector3[] p) { positions = new List<Vector3>(p); }
        public Vector3 GetPosition(int index) => positions[index];
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    public class ParticleSystem : Component
    {
        public int emitted;
        public bool isPlaying;

        public void Emit(int count) { emitted += count; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Leaves emitted unchanged, unlike Unity, which removes all live particles.
        /// </summary>
        public void Clear() { }
    }
}
