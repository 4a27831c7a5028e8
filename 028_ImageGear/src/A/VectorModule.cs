using Teigha.Core;

namespace A
{
    /// <summary>
    /// This is the base for per-format vector modules. It holds the graphics module passed at
    /// construction, which never changes afterwards.
    /// </summary>
    internal abstract class VectorModule
    {
        #region Fields

        /// <summary>
        /// Gs module, that used by class
        /// </summary>
        protected readonly OdGsModule m_gsModule;    

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor (with parameters), creates new instance of class
        /// </summary>
        /// <param name="gsModule">Gs module, use by class</param>
        internal VectorModule(OdGsModule gsModule)
        {
            // The module reference is stored as given. A null value is kept, and callers of
            // GsModule get null back.
            this.m_gsModule = gsModule;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gs module, that used by class
        /// </summary>
        public OdGsModule GsModule
        {
            // This returns the same module instance for the whole life of the object.
            get
            {
                return m_gsModule;
            }
        }

        #endregion Properties

        #region Virtual Methods
        /// <summary>
        /// Virtual method to check if file of format is corrupted
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public abstract bool IsCorrupted();

        /// <summary>
        /// Virtual method to check if format supports multipage files
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public abstract bool SupportsMultipage();

        /// <summary>
        /// Virtual method to check if format supports tags
        /// </summary>
        /// <returns>true</returns>
        /// <returns>false</returns>
        public abstract bool SupportsTags();
        #endregion Virtual Methods
    }
}
