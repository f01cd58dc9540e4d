/*
 * Wraps one full-screen post effect: its input and output render textures, host camera, shader and
 * the material built from that shader. Initialize runs the subclass's CreateResources once and
 * marks the effect initialized only when that succeeds. UnInitialize releases the material through
 * DestroyResources. Subclasses call the base Draw first, and it refuses to draw until the effect
 * is initialized and has a host camera. The QualityLevel setter turns the level into a shader LOD
 * cap through the ShaderLODS table. Static helpers draw a full-screen quad in GL immediate mode,
 * or build and draw a subdivided screen mesh.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game.Shading.Runtime
{
    public abstract class PostProcessEffect
    {
        protected int                   _QualityLevel;
        protected RenderTexture         _RTInput;
        protected RenderTexture         _RTOutput;
        protected RenderTextureFormat   _RTFormat   = RenderTextureFormat.Default;
        protected bool                  _Enabled;
        protected bool                  _Initialized;
        protected Camera                _HostCamera;
        protected Material              _ApplyMateral;
        protected Shader                _ApplyShader;

        /// <summary>
        /// Indexed directly by _QualityLevel in OnQualityChanged, so levels must stay within 0..5.
        /// For example, level 0 gives 300 and level 5 gives 50.
        /// </summary>
        private static int[] ShaderLODS = new int[] { 300, 250, 200, 150, 100, 50 };

        /// <summary>  
        /// 绘制一个屏幕大小的quad  
        /// </summary>  
        public static void DrawQuad()
        {
            // Both positions and texcoords span 0..1 at z 0.1, wound from bottom-left through
            // bottom-right, top-right and top-left, so UV (0,0) lands on the position (0,0).
            GL.Begin(GL.QUADS);
            GL.TexCoord2(0.0f, 0.0f);
            GL.Vertex3(0.0f, 0.0f, 0.1f);
            GL.TexCoord2(1.0f, 0.0f);
            GL.Vertex3(1.0f, 0.0f, 0.1f);
            GL.TexCoord2(1.0f, 1.0f);
            GL.Vertex3(1.0f, 1.0f, 0.1f);
            GL.TexCoord2(0.0f, 1.0f);
            GL.Vertex3(0.0f, 1.0f, 0.1f);
            GL.End();
        }

        /// <summary>  
        /// 创建特定划分的屏幕mesh  
        /// </summary>  
        public static Mesh CreateScreenMesh(int VertCountX, int VertCountY)
        {
            // Builds a VertCountX by VertCountY grid in -1..1 positions with matching 0..1 UVs.
            // Row y = 0 is placed at the top, because both position y and v are flipped. Each
            // count needs to be at least 2, since a count of 1 makes the divisions by (count - 1)
            // divide by zero and produce non-finite values.
            List<Vector3> vertices = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int> indices = new List<int>();

            for (int y = 0; y < VertCountY; y++)
            {
                for (int x = 0; x < VertCountX; x++)
                {
                    // Border vertices get z 0 and interior ones get z 1. In a 3x3 grid only the
                    // centre vertex, index 4, has z 1.
                    bool onEdge = y == 0 || y == VertCountY - 1 || x == 0 || x == VertCountX - 1;
                    int in0 = y * VertCountX + x;
                    //x, y, z   
                    vertices.Add(new Vector3(((float)x / (VertCountX - 1)) * 2.0f - 1.0f,
                                                         (1.0f - ((float)y / (VertCountY - 1))) * 2.0f - 1.0f,
                                                          onEdge ? 0.0f : 1.0f));
                    //u, v   
                    uvs.Add(new Vector2((float)x / (VertCountX - 1), 1.0f - (float)y / (VertCountY - 1)));
                    // Every vertex outside the first row and the last column closes one quad with
                    // the row above it, which gives (X-1)*(Y-1) quads. For example, with X = 3 and
                    // the vertex at x 0, y 1, in0 is 3, which emits the triangles (0,1,3) and
                    // (3,1,4).
                    if (y > 0 && x < VertCountX - 1)
                    {
                        indices.Add(in0 - VertCountX); indices.Add(in0 - VertCountX + 1); indices.Add(in0);
                        indices.Add(in0); indices.Add(in0 - VertCountX + 1); indices.Add(in0 + 1);
                    }
                }
            }
            return CreateScreenMesh(vertices.ToArray(), uvs.ToArray(), indices.ToArray());
        }

        /// <summary>  
        /// 构建屏幕mesh  
        /// </summary>  
        /// <param name="vertices">顶点数据</param>  
        /// <param name="uvs">UV数据</param>  
        /// <param name="indices">索引数据</param>  
        public static Mesh CreateScreenMesh(Vector3[] vertices, Vector2[] uvs, int[] indices)
        {
            // Vertices are assigned before triangles because Unity checks triangle indices against
            // the current vertex count.
            return new Mesh() { vertices = vertices, uv = uvs, triangles = indices };
        }

        /// <summary>  
        /// 画屏幕mesh  
        /// </summary>  
        public static void DrawScreenMesh(Mesh mesh, Material mat, int pass)
        {
            // The identity matrix passes the mesh positions through unchanged, so the shader bound
            // by SetPass decides how they map onto the screen.
            mat.SetPass(pass);
            Graphics.DrawMeshNow(mesh, Matrix4x4.identity);
        }

        public static void Blur()
        {
        }

        public int QualityLevel
        {
            get { return _QualityLevel; }
            set
            {
                // Assignments made while no shader is set, or that repeat the current level, are
                // dropped. A level set before ShaderApply is assigned is therefore lost, and
                // _QualityLevel stays 0.
                if (_ApplyShader != null && _QualityLevel != value)
                {
                    _QualityLevel = value;
                    OnQualityChanged();
                }
            }
        }
        public RenderTexture RTInput
        {
            get { return _RTInput; }
            set { _RTInput = value; }
        }

        public RenderTexture RTOutput
        {
            get { return _RTOutput; }
            set { _RTOutput = value; }
        }

        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public bool Initialized
        {
            get { return _Initialized; }
            set { _Initialized = value; }
        }

        public Camera HostCamera
        {
            get { return _HostCamera; }
            set { _HostCamera = value; }
        }

        public Material MateralApply
        {
            get { return _ApplyMateral; }
            set { _ApplyMateral = value; }
        }

        public Shader ShaderApply
        {
            get { return _ApplyShader; }
            set { _ApplyShader = value; }
        }

        /// <summary>
        /// Safe to call repeatedly. If CreateResources fails, _Initialized stays false and the next
        /// call tries again.
        /// </summary>
        public void Initialize()
        {
            if (_Initialized)
            {
                return;
            }

            if (!CreateResources())
            {
                return;
            }

            _Initialized = true;
        }

        public void UnInitialize()
        {
            if (!_Initialized)
            {
                return;
            }

            DestroyResources();

            _Initialized = false;
        }

        public virtual bool Draw()
        {
            // Overrides must return early when this returns false, because they rely on the host
            // camera and on the resources being created.
            if (!_Initialized || _HostCamera == null)
            {
                return false;
            }
            
            return true;
        }

        protected bool IsShaderSupported()
        {
            // _ApplyShader must be assigned before this is called.
            return _ApplyShader.isSupported;
        }

        protected virtual bool CreateResources()
        {
            return true;
        }

        /// <summary>
        /// Only the material is destroyed. The shader reference is kept, so a later CreateResources
        /// can build a new material from it.
        /// </summary>
        protected bool DestroyResources()
        {
            if (_ApplyMateral)
            {
                GameObject.DestroyImmediate(_ApplyMateral);
                _ApplyMateral = null;
            }

            return true;
        }

        protected void OnQualityChanged()
        {
            // maximumLOD restricts this shader to subshaders whose LOD is at most the value. For
            // example, quality level 2 allows subshaders up to LOD 200.
            _ApplyShader.maximumLOD = ShaderLODS[_QualityLevel];
            Debug.Log("OnQualityChanged: " + _ApplyShader.name + " : " + _ApplyShader.maximumLOD);
        }
    }
}
