/*
 * Owns the process-wide Teigha runtime as a lazily created singleton. Its constructor starts a
 * memory transaction, activates and initializes the library, and registers a service. It then
 * builds the four VectorModule instances and loads the PDF, plot and graphics modules in a fixed
 * order. Callers reach it through Instance() and the read-only accessors. Dispose tears the
 * runtime down under the same mSync lock and clears the instance.
 */
using System;
using Teigha.TD;
using Teigha.Core;
using Teigha.TG;
using ImageGear.Core;

namespace A
{
    // Provides intialization and uninitailization of Teigha.

    internal class TeighaServices
    {
        #region constructor & destructor
        /// <summary>
        /// Private, so Instance() is the only way to create an object. The system services object
        /// calls odActivate in its constructor, so activation happens before odInitialize receives
        /// it. Any failure is rethrown as an ImGearException with a formatted message. Because
        /// construction then throws, mInstance stays null and the next Instance() call retries.
        /// </summary>
        private TeighaServices()
        {
            try
            {
                m_rootTransaction = MemoryManager.GetMemoryManager().StartTransaction();
                m_systemServices = new ActivatedSystemServices();

                m_rootServices = new ExHostAppServices();
                ((OdDbHostAppServices)m_rootServices).setMtMode(1);

                m_rootServices.disableOutput(true);

                TD_Db.odInitialize(m_systemServices);

                Globals.odgsInitialize();
                WPD.L();
                Globals.odrxServiceDictionary().putAt(KSD.B(36468), WPD.K());

                m_2d = new ZPD();
                m_3ds = new XPD();
                m_4ds = new YPD();
                m_dgn = new AQD();

                m_rootDGnServices = new Teigha.TG.OdExDgnHostAppServices();
                m_rootDGnServices.disableProgressMeterOutput(true);

                Globals.odrxDynamicLinker().loadModule(KSD.B(36483), true);
                m_pdfModule = Globals.odrxDynamicLinker().loadModule(KSD.B(36494), false);
                // The PDF export wrapper is built from the native handle of m_pdfModule, which
                // stays referenced in its own field.
                m_pdfExportModule = new PdfExportModule(OdRxModule.getCPtr(m_pdfModule).Handle, false);

                m_plotModule = Globals.odrxDynamicLinker().loadModule(KSD.B(36519), false);
                m_plotSettingValidatorModule = Globals.odrxDynamicLinker().loadModule(KSD.B(36542), false);

                m_gsModule = (OdGsModule)Globals.odrxDynamicLinker().loadModule(KSD.B(36573), false);
            }
            catch (Exception ex)
            {
                ImGearException.ThrowError(ImGearErrorCodes.RT_SHARPVECT_FAILED, string.Format(KSD.B(36598), ex.Message));
            }
        }

        /// <summary>
        /// Guards both lazy creation in Instance() and teardown in Dispose.
        /// </summary>
        public static object mSync = new object();
        private static TeighaServices mInstance = null;
        #endregion Constructor & Destructor

        #region properties
        /// <summary>
        /// Creation happens inside the lock, so concurrent first calls build only one instance. The
        /// read after the lock can see null if Dispose runs in between.
        /// </summary>
        public static TeighaServices Instance()
        {
            lock (mSync)
            {
                if (mInstance == null)
                {
                    mInstance = new TeighaServices();
                }
            }

            return mInstance;
        }

        public ExHostAppServices rootServices
        {
            get { return m_rootServices; }
        }

        public OdExDgnHostAppServices rootDGnServices
        {
            get { return m_rootDGnServices; }
        }

        public PdfExportModule pdfExportModule
        {
            get { return m_pdfExportModule; }
        }

        #endregion Properties Methods

        #region modules accessors

        public OdGsModule gsModule
        {
            get { return m_gsModule; }
        }

        public VectorModule module2d
        {
            get { return m_2d; }
        }

        public VectorModule module3ds
        {
            get { return m_3ds; }
        }

        public VectorModule module4ds
        {
            get { return m_4ds; }
        }

        public VectorModule dgnModule
        {
            get { return m_dgn; }
        }
        #endregion

        #region Methods
        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clears the static instance even when called on a different object, and a second call
        /// returns early because mInstance is already null. Teardown errors are swallowed. After
        /// disposal, Instance() builds a fresh runtime.
        /// </summary>
        public void Dispose(bool bDispose)
        {
            object syncRoot = mSync;
            bool lockTaken = false;
            try
            {
                // With the lockTaken form, finally releases the monitor only when it was actually
                // acquired.
                System.Threading.Monitor.Enter(syncRoot, ref lockTaken);
                if (mInstance == null)
                    return;
                mInstance = null;

                try
                {
                    WPD.M();
                    MemoryManager.GetMemoryManager().StopAll();
                }
                catch { }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncRoot);
                }
            }
        }
        #endregion Methods

        private OdGsModule m_gsModule;
        private ActivatedSystemServices m_systemServices;
        private ExHostAppServices m_rootServices;
        private OdExDgnHostAppServices m_rootDGnServices;
        private VectorModule m_2d;
        private VectorModule m_3ds;
        private VectorModule m_4ds;
        private VectorModule m_dgn;
        private PdfExportModule m_pdfExportModule;
        private OdRxModule m_pdfModule;
        private OdRxModule m_plotModule;
        private OdRxModule m_plotSettingValidatorModule;
        /// <summary>
        /// The root memory transaction is started first in the constructor; Dispose stops all
        /// transactions through the memory manager rather than through this field.
        /// </summary>
        private MemoryTransaction m_rootTransaction;
        #region ActivatedSystemServices subclass
        private class ActivatedSystemServices : RxSystemServicesImpl
        {
            #region constructor & destructor
            public ActivatedSystemServices()
            {
                // Activation runs as soon as this object is created, before TD_Db.odInitialize
                // receives it.
                Globals.odActivate(KSD.B(39271), KSD.B(39328));
            } // Class_Initialize  
            #endregion Constructor & Destructor
        }
        #endregion
    }
}
