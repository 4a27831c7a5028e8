using System;

namespace ImageGear.Vector
{
    /// <summary>Vector vertex container, an array of 2D vertices..
    /// All methods, which take the integer index as one of their parameters, are checked for validity when the ImagGear library is compiled in debug mode.
    /// The check is executed against the table size.
    /// Thus, for example, passing the incorrect position to the SetVertex method would not cause an unhandled exception, but this behavior is not deterministic.
    /// see Also ImGearVectorPolyline, ImGearVectorFont classes.</summary>
    public class ImGearVectorVertexCont : ImGearVectorObject
    {
        /// <summary>ImGearVectorVertexCont native initialization.</summary>
        /// <param name="handle"> - The native IMGVVERTEXCONT object.</param>
        internal ImGearVectorVertexCont(IntPtr handle)
        {
            // The handle is stored without checking it.
            A = handle;
            return;
        }

        /// <summary>Initializes the vertex container for an expected number of vertices.</summary>
        /// <param name="vertexCount"> - Number of vertices to initialize the container for. If vertexCount is 0, the container is cleared.</param>
        public void Init(int vertexCount)
        {
            // A count of 0 clears the container, as the parameter doc states.
            int status = global::A.LPD.IC(A, vertexCount);
            return;
        }

        /// <summary>Gets count of vertices.</summary>
        /// <returns>Returns the number of vertices in the container object.</returns>
        public int Count
        {
            get
            {
                int count = 0;
                int status = global::A.LPD.LC(A, ref count);
                return (count);
            }
        }

        /// <summary>Creates a vertex</summary>
        /// <returns> Returns vertex's index</returns>
        public int CreateVertex()
        {
            int index = 0;
            // The index of the new vertex comes from the native side; it stays 0 on failure, which
            // is also a valid index.
            int status = global::A.LPD.CQ(A, ref index);
            return (index);
        }

        /// <summary>Gets the vertex at the given index.</summary>
        /// <param name="index"> - The zero-based index in the vertex container.</param>
        /// <returns>Returns the vertex at the given index.</returns>
        public ImGearVectorVertex GetVertex(int index)
        {
            ImGearVectorVertex vertex = (ImGearVectorVertex)(new ImGearVectorVertex());
            // The vertex struct is filled in place from the native table.
            int status = global::A.LPD.AQ(A, index, ref vertex);
            return (vertex);
        }

        /// <summary>Sets the value of the vertex at a given index.</summary>
        /// <param name="index"> - The zero-based index in the vertex container.</param>
        /// <param name="vertexValue"> - The new vertex at the given index.</param>
        public void SetVertex(int index, ImGearVectorVertex vertexValue)
        {
            int status = global::A.LPD.BQ(A, index, ref vertexValue);
            return;
        }

        /// <summary>Removes all vertices in the vertex container.</summary>
        public void Clear()
        {
            int status = global::A.LPD.MC(A);
            return;
        }

        /// <summary>Gets the vertex attribute type.</summary>
        /// <param name="index"> - The zero-based index in the vertex container.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        /// <returns>Data type of the vertex at the specified index.</returns>
        public ImGearVectVertexData GetAttribType(int index)
        {
            float attributeValue = (float)0.0F;
            ImGearVectVertexData attributeType = (ImGearVectVertexData)(ImGearVectVertexData.NONE);
            // One native call returns both the type and the value; this method keeps only the
            // type.
            int status = global::A.LPD.NC(A, index, ref attributeType, ref attributeValue);
            return ((ImGearVectVertexData)(attributeType));
        }

        /// <summary>Gets the vertex attribute value.</summary>
        /// <param name="index"> - The zero-based index value of the vertex point.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        /// <returns>Returns the value of the vertex at the specified index.</returns>
        public float GetAttribValue(int index)
        {
            float attributeValue = (float)0.0F;
            ImGearVectVertexData attributeType = (ImGearVectVertexData)(ImGearVectVertexData.NONE);
            // This makes the same native call as GetAttribType and keeps only the value, so
            // reading both costs two calls.
            int status = global::A.LPD.NC(A, index, ref attributeType, ref attributeValue);
            return ((float)(attributeValue));
        }

        /// <summary>Sets the vertex attribute type and value.</summary>
        /// <param name="index"> - The zero-based index value of the vertex point.</param>
        /// <param name="attributeType"> - The new data type for the vertex at the specified index.</param>
        /// <param name="attributeValue"> - The new value for the vertex at the specified index.</param>
        public void SetAttrib(int index, ImGearVectVertexData attributeType, float attributeValue)
        {
            int status = global::A.LPD.OC(A, index, (ImGearVectVertexData)(attributeType), (float)attributeValue);
            return;
        }

        /// <summary>Gets the value that specifies whether vertex is hidden.</summary>
        /// <param name="index"> - The zero-based index in the vertex container.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public bool GetHidden(int index)
        {
            int flag = 0;
            int status = global::A.LPD.DQ(A, index, ref flag);
            return ((flag != 0));
        }

        /// <summary>Sets the value that specifies whether vertex is hidden.</summary>
        /// <param name="index"> - The zero-based index in the vertex container.</param>
        /// <param name="hidden">New hidden value to set.</param>
        /// <exception cref = "ImGearException">Thrown when there is an ImgGear error while performing the operation.</exception>
        public void SetHidden(int index, bool hidden)
        {
            // True is encoded as -1, while the getter accepts any non-zero value.
            int status = global::A.LPD.EQ(A, index, (hidden) ? (-1) : 0);
            return;
        }
    }
}
