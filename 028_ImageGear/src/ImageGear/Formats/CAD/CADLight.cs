using System;

namespace ImageGear.Formats.CAD
{
    /// <summary>
    /// Light in DWG.
    /// </summary>
    public class CADLight : CADEntity
    {
        /// <summary>
        /// Defines the type of light.
        /// </summary>
        public enum LightType
        {
            /// <summary>
            /// Light emanates from a single point in all directions. 
            /// </summary>
            POINT,
            /// <summary>
            /// Rays from an infinitely distant point source.
            /// </summary>
            DIRECTIONAL,
            /// <summary>
            /// Light emanates from a single point and spreads in a cone-shaped distribution.
            /// </summary>
            SPOTLIGHT
        }

        /// <summary>
        /// The AttenuationModel defines how ambient radiation decreases in intensity with increasing distance from its source.
        /// </summary>
        public enum AttenuationModel
        {
            /// <summary>
            /// No attenuation (the same intensity at any distance from its source).
            /// </summary>
            NONE,
            /// <summary>
            /// Attenuation depends linearly on the distance from its source.
            /// </summary>
            LINEAR,

            /// <summary>
            /// Attenuation depends quadratically on the distance from its source.
            /// </summary>
            SQUARE
        }

        string m_Name;
        AttenuationModel m_Attenuation;
        double[] m_Pos;
        double[] m_Dir;
        double m_Intensity;
        double m_InnerConeAngle;
        double m_OuterConeAngle;
        bool m_EnableLight;
        bool m_EnableShadows;

        /// <summary>
        /// Values are read from dbLight once, here. Later edits stay in this object until
        /// CustomUpdate writes them to an entity.
        /// </summary>
        internal CADLight(Teigha.TD.OdDbLight dbLight)
          : base(dbLight)
        {
            // Every default below is overwritten by the reads from dbLight that follow.
            m_Name = "";
            m_LightType = LightType.DIRECTIONAL;
            m_Pos = new double[3];
            m_Dir = new double[3] { 0.0, 0.0, -1.0 };
            m_Intensity = 1.0;
            m_InnerConeAngle = 30.0;
            m_OuterConeAngle = 45.0;
            m_EnableLight = true;
            m_SoftnessFactor = 2;

            m_Name = dbLight.name();
            m_EnableLight = dbLight.isOn();
            // The cast relies on NONE, LINEAR and SQUARE having the same numeric values as the
            // library's attenuation types. Reordering the enum would change the model read here
            // and written in CustomUpdate.
            m_Attenuation = (AttenuationModel)dbLight.lightAttenuation().attenuationType();
            // Any light type other than point or spot, including distant, becomes DIRECTIONAL.
            switch (dbLight.lightType())
            {
                case Teigha.Core.OdGiDrawable.DrawableType.kPointLight:
                    m_LightType = LightType.POINT;
                    break;
                case Teigha.Core.OdGiDrawable.DrawableType.kSpotLight:
                    m_LightType = LightType.SPOTLIGHT;
                    break;
                default:
                    m_LightType = LightType.DIRECTIONAL;
                    break;
            }
            m_Intensity = dbLight.intensity();
            // The angles and the softness are taken as stored, without the clamping the setters
            // apply, so cone angles outside 0 to 2.79253 can appear here.
            m_InnerConeAngle = dbLight.hotspotAngle();
            m_OuterConeAngle = dbLight.falloffAngle();
            var shadowParams = dbLight.shadowParameters();
            m_EnableShadows = shadowParams.shadowsOn();
            m_SoftnessFactor = shadowParams.shadowMapSoftness();
            Teigha.TD.OdCmColor color = dbLight.lightColor();
            // Color comes from the base entity and is indexed 0, 1, 2 for red, green and blue.
            Color[0] = color.red();
            Color[1] = color.green();
            Color[2] = color.blue();
            Teigha.Core.OdGePoint3d pos = dbLight.position();
            m_Pos[0] = pos.x;
            m_Pos[1] = pos.y;
            m_Pos[2] = pos.z;
            Teigha.Core.OdGeVector3d vect = dbLight.lightDirection();
            m_Dir[0] = vect.x;
            m_Dir[1] = vect.y;
            m_Dir[2] = vect.z;
        }

        /// <summary>
        /// Returns a custom update delegate that can be used for updated source entities after editing.
        /// </summary>
        /// <param name="entity">Entity's object that is used to update a source entity.</param>
        protected internal override void CustomUpdate(Teigha.TD.OdDbEntity entity)
        {
            // entity must be an OdDbLight. Any other type gives null here, and the
            // shadowParameters call below then throws NullReferenceException.
            var light = entity as Teigha.TD.OdDbLight;

            Teigha.Core.OdGiLightAttenuation attenuation = new Teigha.Core.OdGiLightAttenuation();
            attenuation.setAttenuationType((Teigha.Core.OdGiLightAttenuation.AttenuationType)this.Attenuation);

            Teigha.TD.OdCmColor color = new Teigha.TD.OdCmColor();
            color.setRGB(this.Red, this.Green, this.Blue);

            // Starting from the light's current shadow parameters keeps every shadow setting
            // except on/off and map softness.
            Teigha.Core.OdGiShadowParameters shadowParams = new Teigha.Core.OdGiShadowParameters(light.shadowParameters());
            shadowParams.setShadowsOn(this.EnableShadows);
            bool res = shadowParams.setShadowMapSoftness(this.ShadowSoftnessFactor);

            light.setName(this.Name);
            light.setOn(this.EnableLight);
            light.setLightAttenuation(attenuation);
            light.setLightColor(color);
            light.setShadowParameters(shadowParams);
            light.setPosition(new Teigha.Core.OdGePoint3d(this.Position[0], this.Position[1], this.Position[2]));
            light.setLightDirection(new Teigha.Core.OdGeVector3d(this.Direction[0], this.Direction[1], this.Direction[2]));
            light.setIntensity(this.Intensity);
            // Hotspot and falloff are written together in one call.
            light.setHotspotAndFalloff(this.InnerConeAngle, this.OuterConeAngle);
            light.setLayer(this.Layer);

            // A Type value outside the three named members leaves the entity's light type as it
            // was.
            switch (this.Type)
            {
                case LightType.DIRECTIONAL:
                    light.setLightType(Teigha.Core.OdGiDrawable.DrawableType.kDistantLight);
                    break;

                case LightType.POINT:
                    light.setLightType(Teigha.Core.OdGiDrawable.DrawableType.kPointLight);
                    break;

                case LightType.SPOTLIGHT:
                    light.setLightType(Teigha.Core.OdGiDrawable.DrawableType.kSpotLight);
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Sets the name of a custom light.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { this.m_Name = value; }
        }

        /// <summary>
        /// Obtains/sets the value that specifies whether this light is on.
        /// </summary>
        public bool EnableLight
        {
            get { return m_EnableLight; }
            set { m_EnableLight = value; }
        }

        /// <summary>
        /// Obtains/sets the value that defines the attenuation model for a light.
        /// </summary>
        public CADLight.AttenuationModel Attenuation
        {
            get { return m_Attenuation; }
            set { m_Attenuation = value; }
        }

        /// <summary>
        /// Obtains/sets the value that defines the type of a light.
        /// </summary>
        public CADLight.LightType Type
        {
            get { return m_LightType; }
            set { m_LightType = value; }
        }

        /// <summary>
        /// Obtains/sets a value that defines the red COLOR component (0 to 255).
        /// </summary>
        public byte Red
        {
            get { return Color[0]; }
            set { Color[0] = value; }
        }

        /// <summary>
        /// Obtains/sets a value that defines the green COLOR component (0 to 255).
        /// </summary>
        public byte Green
        {
            get { return Color[1]; }
            set { Color[1] = value; }
        }

        /// <summary>
        /// Obtains/sets a value that defines the blue COLOR component (0 to 255).
        /// </summary>
        public byte Blue
        {
            get { return Color[2]; }
            set { Color[2] = value; }
        }

        /// <summary>
        /// Obtains/sets the value that defines the X, Y, and Z coordinates of the light position.
        /// </summary>
        public double[] Position
        {
            // The getter returns the stored array itself, so changing its elements moves the light
            // without the length check.
            get { return m_Pos; }
            set
            {
                // Exactly three elements are required. A null array throws NullReferenceException
                // on Length.
                if (value.Length != 3)
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IG_ERROR_BAD_ARGUMENT, DefaultFormatsResources.WRONG_ARRAY_LENGTH);
                Array.Copy(value, m_Pos, m_Pos.Length);
            }
        }

        /// <summary>
        /// Obtains/sets the value that defines the X, Y, and Z coordinates of the direction of a light.
        /// </summary>
        public double[] Direction
        {
            // As with Position, the getter hands out the stored array, so edits through it skip
            // normalization.
            get { return m_Dir; }
            set
            {
                if (value.Length != 3)
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IG_ERROR_BAD_ARGUMENT, DefaultFormatsResources.WRONG_ARRAY_LENGTH);
                Array.Copy(value, m_Dir, m_Dir.Length);
                // The direction is stored at unit length. Example: (0, 3, 4) has length 5 and is
                // stored as (0, 0.6, 0.8). Only an exactly zero vector fails the epsilon test;
                // very short vectors are scaled up.
                double length = Math.Sqrt(m_Dir[0] * m_Dir[0] + m_Dir[1] * m_Dir[1] + m_Dir[2] * m_Dir[2]);
                if (Math.Abs(length) < double.Epsilon)
                    ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.IG_ERROR_BAD_ARGUMENT, DefaultFormatsResources.WRONG_LIGHT_DIRECTION);
                m_Dir[0] /= length;
                m_Dir[1] /= length;
                m_Dir[2] /= length;
            }
        }

        /// <summary>
        /// Obtains/sets the value that defines the relative brightness level (0.0 to 100.0) of the light.
        /// </summary>
        public double Intensity
        {
            get { return m_Intensity; }
            // No range is enforced on the intensity here.
            set { m_Intensity = value; }
        }

        LightType m_LightType;
        /// <summary>
        /// Obtains/sets the value that defines the angle (in radians) of a cone-shaped light’s brightest portion, that is,
        /// the cone defined by its inclination from its light axis.
        /// </summary>
        public double InnerConeAngle
        {
            get
            {
                return m_InnerConeAngle;
            }
            set
            {
                // Values below 0 or above 2.79253 are clamped without an error. The two cone
                // angles are clamped separately, and nothing here keeps inner at or below outer.
                m_InnerConeAngle = Clamp(value, 0.0, 2.79253);
            }
        }

        /// <summary>
        /// Obtains/sets the boundary angle (in radians) of a cone-shaped light at which its illumination is essentially zero.
        /// </summary>
        public double OuterConeAngle
        {
            get
            {
                return m_OuterConeAngle;
            }
            set
            {
                m_OuterConeAngle = Clamp(value, 0.0, 2.79253);
            }
        }

        /// <summary>
        /// Value that specifies if shadows are on for the light. By default, shadows are off.
        /// </summary>
        public bool EnableShadows
        {
            get { return m_EnableShadows; }
            set { m_EnableShadows = value; }
        }

        byte m_SoftnessFactor; //Default to 2
        /// <summary>
        /// Obtains/sets the value that specifies the ShadowSoftness for light. DWG files are limited to 0 to 2 inclusive, 0 being the softest and 2 being the sharpest.
        /// </summary>
        public byte ShadowSoftnessFactor
        {
            get
            {
                return m_SoftnessFactor;
            }
            set
            {
                // Any byte is accepted; no range check is made here.
                m_SoftnessFactor = value;
            }
        }

        /// <summary>
        /// Both bounds are inclusive, and NaN fails both comparisons and is returned unchanged.
        /// Example: Clamp(3.0, 0.0, 2.79253) returns 2.79253, and Clamp(-1.0, 0.0, 2.79253) returns
        /// 0.0.
        /// </summary>
        private static double Clamp(double value, double min = 0.0, double max = 1.0)
        {
            if (value < min)
                return min;
            if (value > max)
                return max;
            return value;
        }
    }
}
