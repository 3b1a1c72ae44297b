using UnityEngine;


/// <summary>
/// Limits, flag bits and record layouts for the ms3d model format.
/// </summary>
public  static class Constantes
{
    /// <summary>
    /// Triangle vertex indices are ushort, so vertex counts must stay at 65535 or below.
    /// </summary>
    public static int MAX_VERTICES = 65534;
    public static int MAX_TRIANGLES = 65534;
    /// <summary>
    /// groupIndex is a byte, so 255 is the largest group index it can hold.
    /// </summary>
    public static int MAX_GROUPS = 255;
    public static int MAX_MATERIALS = 128;
    public static int MAX_JOINTS = 128;
    public static int MAX_TEXTURE_FILENAME_SIZE = 128;
    // flags
    public static int SELECTED = 1;
    public static int HIDDEN = 2;
    public static int SELECTED2 = 4;
    public static int DIRTY = 8;
    public static int ISKEY = 16;
    public static int NEWLYCREATED = 32;
    public static int MARKED = 64;
    /// <summary>
    /// This is a separate byte flag set. HASALPHA and MARKED are both 64, so they must not be
    /// tested in the same field.
    /// </summary>
    public static byte SPHEREMAP = 128;
    public static byte HASALPHA = 64;
    public static byte COMBINEALPHA = 32;
    // -1 = off, 0 = simple, 1 = depth sorted triangles, 2 = alpha blending
    public static int TRANSPARENCY_MODE_SIMPLE = 0;
    public static int TRANSPARENCY_MODE_DEPTHSORTEDTRIANGLES = 1;
    public static int TRANSPARENCY_MODE_ALPHAREF = 2;
    //
    /////////////////////////////////////////////////////////////////
    //
    // model structures
    //
    public struct ms3d_vertex_t
    {
        /// <summary>
        /// Only bits up to 64 fit here; larger flags need the ushort triangle field.
        /// </summary>
        public byte flags; // SELECTED | SELECTED2 | HIDDEN | DIRTY
        public Vector3 vertex;
        public sbyte boneId; // -1 = no bone
        public byte referenceCount;
        public sbyte[] boneIds;
        public byte[] weights; // 100(%) / 3
        // the last 4 fields are loaded from the MS3DEXTENDED_VERTEX section since the editor currently does not support
        // more than 8 bones per vertex.
        public uint extra; // (since format version 3.1)
        public float[] renderColor;
    }

    public struct ms3d_triangle_t
    {
        public ushort flags; // SELECTED | SELECTED2 | HIDDEN | DIRTY
        public ushort[] vertexIndices; // array of size 3
        public Vector3[] vertexNormals; // array of size 3
        public Vector3 s;
        public Vector3 t;
        public Vector3 normal;

        public byte smoothingGroup; // 1 - 32
        public byte groupIndex;
    }

    public struct ms3d_group_t
    {
        public byte flags; // SELECTED | HIDDEN
        public char[] name; // 32 size
        public int[] triangleIndices;
        public sbyte materialIndex; // -1 = no material
        public sbyte[] comment; //32 size
    }

    public struct ms3d_material_t
    {
        public char[] name; // 32 size
        public Color ambient;
        public Color diffuse;
        public Color specular;
        public Color emissive;
        public float shininess; // 0.0f - 128.0f
        public float transparency; // 0.0f - 1.0f
        public byte mode; // 0, 1, 2 is unused now
        public char[] texture; // 128 texture.bmp
        public char[] alphamap; // 128 alpha.bmp
        public byte id;
        public char[] comment;
    }

    public struct ms3d_keyframe_t
    {
        public float time;
        public Vector3 key;
    };

    public struct ms3d_joint_t
    {
        public byte flags; // SELECTED | DIRTY
        public string name; // 32 char
        public string parentName; // 32 char  	 	
        public string fullname; // 32 char parentname + name  	 	
        public int parentint;
        public Vector3 rot; // local reference matrix
        public Vector3 pos;
        public ms3d_keyframe_t[] rotationKeys; // array of size numRotationKeys - sorted by time
        public ms3d_keyframe_t[] positionKeys; // array of size numPositionKeys - sorted by time
        public ms3d_tangent_t[] tangents; // array of size numKeyFramesRot/Trans - sorted by time (since format version 1.8.3)
        public char[] comment;
        public Color color;
        // EMULATIONS non milkshape value used to crosscheck	
        public int parentIndex; //index of parent joint or -1
        public Matrix4x4 matLocalSkeleton; //matrice of the joint
        public Matrix4x4 matGlobalSkeleton; //matrice of the joint and previous joints
        public Matrix4x4 matLocal; //matrice of the joint
        public Matrix4x4 matGlobal; //matrice of the joint and previous joints
    }

    public struct ms3d_tangent_t
    {
        public Vector3 tangentIn;
        public Vector3 tangentOut;
    }
}
