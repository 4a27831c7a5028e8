namespace ImageGear.Vector
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;

    using ImageGear.Vector.Internal;


    /// <summary>
    /// Base class for all vector objects.
    /// </summary>
    public class ImGearVectorObject
    {
        internal IntPtr m_handle = IntPtr.Zero;

        // The handle under the names the other vector classes give it: A (entities, containers, styles, views)
        // and m_pObj (text objects, splines, surfaces).
        internal IntPtr A { get { return m_handle; } set { m_handle = value; } }
        internal IntPtr m_pObj { get { return m_handle; } set { m_handle = value; } }

        /// <summary>
        /// This function is to construct ImGearVectorObject Object.
        /// </summary>
        public ImGearVectorObject() { }


        /// <summary>
        /// Gets the native handle of the object.
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return m_handle;
            }
        }
    }



    /// <summary>
    /// Class which holds a light source.
    /// </summary>
    public class ImGearVectorLightSource : ImGearVectorObject
    {
        internal ImGearVectorLightSource(IntPtr ptr)
        {
            m_handle = ptr;
        }

        /// <summary>
        /// Light is enabled.  By default,
        /// light 0 is enabled when lighting is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                int value = 0;
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceGetEnabled(m_handle, ref value);

                return ((value != 0) ? true : false);
            }
            set
            {
                int result;
                // True is passed to the native side as -1 and false as 0; the getter treats any
                // nonzero value as enabled.
                if (value)
                    result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetEnabled(m_handle, -1);
                else
                    result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetEnabled(m_handle, 0);
            }
        }


        /// <summary>
        /// Light position relative to the camera (default is Identity, which
        /// puts the light at the viewpoint).  In world units.
        /// </summary>
        public float[] Position
        {
            get
            {
                float[] vec = new float[3];
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceGetPosition(m_handle, vec);

                return vec;
            }
            set
            {
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetPosition(m_handle, value);
            }
        }


        /// <summary>
        /// Direction of a spotlight relative to the position of the light,
        /// such that the spotlight will always point at the model relative to
        /// the position of the camera (default is Identity).  This is ignored
        /// for directional and positional lights.
        /// </summary>
        public float[] Direction
        {
            get
            {
                float[] vec = new float[3];
                NativeMethods.ImGearCoreVectorView_VectorLightSourceGetDirection(m_handle, vec);

                return vec;
            }
            set
            {
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetDirection(m_handle, value);
            }
        }


        /// <summary>
        /// Ambient light color (default is black).
        /// </summary>
        public float[] AmbientColor
        {
            get
            {
                float[] color = new float[4];
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceGetAmbientColor(m_handle, color);

                return color;
            }
            set
            {
                NativeMethods.ImGearCoreVectorView_VectorLightSourceSetAmbientColor(m_handle, value);
            }
        }


        /// <summary>
        /// Diffuse light color (default is 80% intensity white).
        /// </summary>
        public float[] DiffuseColor
        {
            get
            {
                float[] color = new float[4];
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceGetDiffuseColor(m_handle, color);

                return color;
            }
            set
            {
                NativeMethods.ImGearCoreVectorView_VectorLightSourceSetDiffuseColor(m_handle, value);
            }
        }


        /// <summary>
        /// Specular light color (default is white).
        /// </summary>
        public float[] SpecularColor
        {
            get
            {
                float[] color = new float[4];
                NativeMethods.ImGearCoreVectorView_VectorLightSourceGetSpecularColor(m_handle, color);

                return color;
            }
            set
            {
                NativeMethods.ImGearCoreVectorView_VectorLightSourceSetSpecularColor(m_handle, value);
            }
        }


        /// <summary>
        /// Exponent for specular and diffuse lights (default is 0;
        /// range is 0 to 128).  Texture maps specified by the SpecularMap
        /// and EmissiveMap material parameters are ignored if this is nonzero.
        /// </summary>
        public float Exponent
        {
            get
            {
                float Value = 0.0f;
                NativeMethods.ImGearCoreVectorView_VectorLightSourceGetExponent(m_handle, ref Value);

                return Value;
            }
            set
            {
                NativeMethods.ImGearCoreVectorView_VectorLightSourceSetExponent(m_handle, value);
            }
        }


        /// <summary>
        /// Spotlight window angle (default is 0 which turns off the spot effect;
        /// range is 0 to 180).  This is only used for spotlights.
        /// Cutoff angles outside the 0 to 180 range will turn the light off be default.
        /// </summary>
        public float CutoffAngle
        {
            get
            {
                float value = 0.0f;
                NativeMethods.ImGearCoreVectorView_VectorLightSourceGetCutoffAngle(m_handle, ref value);

                return value;
            }
            set
            {
                int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetCutoffAngle(m_handle, value);
            }
        }


        /// <summary>
        /// Attenuation coefficients (derived from the OpenGL parameters).
        /// Intensity of the light (after spotlight) will be scaled by 1/(con + lin*D + quad*D*D).
        /// </summary>
        public void GetAttenuation(ref float constantFactor, ref float linearFactor, ref float quadraticFactor)
        {
            NativeMethods.ImGearCoreVectorView_VectorLightSourceGetAttenuation(m_handle, ref constantFactor, ref linearFactor, ref quadraticFactor);
        }

        public void SetAttenuation(float constantFactor, float linearFactor, float quadraticFactor)
        {
            int result = NativeMethods.ImGearCoreVectorView_VectorLightSourceSetAttenuation(m_handle, constantFactor, linearFactor, quadraticFactor);
        }
    }
}
