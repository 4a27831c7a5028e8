using System;
using System.Drawing.Imaging;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats.PDF;
#pragma warning disable 0169

namespace A
{
   //POC - C Object Class
   internal class POC : ImGearPDFObject
   {   
      #region Constructor Methods

      /// <summary>
      /// Creates a new CASFileSys object and updates the object pointer.
      /// </summary>      
      public POC()
      {
         // Call native method to create new object and update the object pointer
         // with the returned value.
         this.m_Object = CASFileSys_Create();
      }

      /// <summary>
      /// Creates a CASFileSys wrapper object, encapsulating the input CASFileSys
      /// pointer.
      /// </summary>
      /// <param name="vpObject">CASFileSys pointer that the wrapper object will encapsulate.
      /// </param>
      internal POC( IntPtr vpObject )
      {
         // Update the object pointer.
		   this.m_Object = vpObject;
         
      } // POC( IntPtr )

      #endregion
   
      #region DLL Access

      /// <summary>
      /// The CASFileSys_Create function creates a CASFileSys object.
      /// </summary>
      /// <returns>Returns a pointer referencing the newly created object.
      /// </returns>
      [DllImport( "igPDFnu.dll" , EntryPoint="CASFileSys_Create" )]
      private static extern IntPtr CASFileSys_Create();

      /// <summary>
      /// It is used to delete a CASFileSys object previously created with
      /// the function CASFileSys_Create.
      /// </summary>
      /// <param name="vpFileSys">Pointer to a CASFileSys object returned by
      /// CASFileSys_Create.</param>
      /// <returns>IntPtr returned by the native function.
      /// </returns>
      [DllImport( "igPDFnu.dll" , EntryPoint="CASFileSys_Delete" )]
      private static extern IntPtr CASFileSys_Delete( IntPtr vpFileSys );

      /// <summary>
      /// The CASFileSys_GetTempPathName function is used to create a temporary
      /// file name and to return the path to this temporary file name.
      /// </summary>
      /// <param name="vpFileSys">Pointer to a CASFileSys object returned by
      /// CASFileSys_Create.</param>
      /// <param name="vppFileSpec">IntPtr that specifies a fully qualified path
      /// to a PDF file.</param>
      /// <returns>IntPtr. A pointer to the CPath object created.
      /// </returns>
      [DllImport( "igPDFnu.dll" , EntryPoint="CASFileSys_GetTempPathName")]
      private static extern IntPtr CASFileSys_GetTempPathName ( IntPtr vpFileSys,
                                                                 IntPtr vppFileSpec );

      /// <summary>
      /// The CASFileSys_ReleasePath function is used to dereference the CPath
      /// object that was created with the function CASFileSys_GetTempPathName.
      /// </summary>
      /// <param name="vpFileSys">Pointer to a CASFileSys object returned by
      /// CASFileSys_Create.</param>
      /// <param name="vppFileSpec">IntPtr that specifies a pointer to the CPath
      /// object created by CASFileSys_GetTempPathName.</param>
      [DllImport( "igPDFnu.dll" , EntryPoint="CASFileSys_ReleasePath" )]
      private static extern void CASFileSys_ReleasePath ( IntPtr vpFileSys,
                                                           IntPtr vppFileSpec );

      /// <summary>
      /// The CASFileSys_RemoveFile function is used to remove a file from the
      /// file system.
      /// </summary>
      /// <param name="vpFileSys">Pointer to a CASFileSys object returned by
      /// CASFileSys_Create.</param>
      /// <param name="vppFileSpec">IntPtr that specifies a fully qualified path
      /// to a PDF file.</param>
      [DllImport( "igPDFnu.dll" , EntryPoint="CASFileSys_RemoveFile" )]
      private static extern int CASFileSys_RemoveFile ( IntPtr vpFileSys,
                                                         IntPtr vppFileSpec );

      #endregion
      
      #region Methods
      
      /// <summary>
      /// The CASFileSys_GetTempPathName function is used to create a temporary
      /// file name and to return the path to this temporary file name.
      /// </summary>
      /// <param name="vhPath">CPath object that specifies a fully qualified path
      /// to a PDF file.</param>
      /// <returns><see cref="QOC"/>.</returns>
      public QOC GetTempPathName( QOC vhPath )
      {
         // Returns pointer.
         IntPtr lpPath = IntPtr.Zero;
         
         // Instantiate a empty pointer.
         IntPtr lPath = IntPtr.Zero;
         
         // Check if the input object is not null.
         if ( vhPath != null )
         
            // Update the pointer with the input object's pointer.
            lPath = vhPath.m_Object;

         //Attempt to call DLL function.
         try
         {
            // Call native method and update pointer with the returned value.
            lpPath = CASFileSys_GetTempPathName ( this.m_Object , lPath );

         } // try
         
         // Catch any exceptions thrown.
         catch ( System.Exception GeneralError )
         {
            // Throw an ImGearPDFException using the thrown exception.
            ErrorHandler(GeneralError);

         } // catch ( System.Exception e )
         
         // Return the created object.
         return new QOC( lpPath );
         
      } // GetTempPathName( QOC ) : QOC
 
      /// <summary>
      /// The CASFileSys_ReleasePath function is used to dereference the CPath
      /// object that was created with the function CASFileSys_GetTempPathName.
      /// </summary>
      /// <param name="vhPath">CPath object that specifies a pointer to the CPath
      /// object created by CASFileSys_GetTempPathName.</param>
      public void ReleasePath ( QOC vhPath )
      {
         //Attempt to call DLL function.
         try
         {
            // Call native method.
            CASFileSys_ReleasePath ( this.m_Object , vhPath.m_Object );

         } // try
         
         // Catch any exceptions thrown.
         catch ( System.Exception GeneralError )
         {

            // Throw an ImGearPDFException using the thrown exception.
            ErrorHandler(GeneralError);

         } // catch ( System.Exception e )
         
      } // ReleasePath( QOC )

      /// <summary>
      /// The CASFileSys_RemoveFile function is used to remove a file from the
      /// file system.
      /// </summary>
      /// <param name="vhPath">CPath object that specifies a path of the file.
      /// </param>
      /// <returns>Result returned by the native function.</returns>
      public int RemoveFile ( QOC vhPath )
      {
         // If the native call throws and ErrorHandler returns instead of rethrowing, the method
         // returns this 0 rather than a native result.
         int liRtn = 0;
         //Attempt to call DLL function.
         try
         {
            // Call native method.
            liRtn = CASFileSys_RemoveFile ( this.m_Object , vhPath.m_Object );

         } // try
         
         // Catch any exceptions thrown.
         catch ( System.Exception GeneralError )
         {

            // Throw an ImGearPDFException using the thrown exception.
            ErrorHandler(GeneralError);

         } // catch ( System.Exception e )
         
         // The native int result is passed straight to the caller and is not checked here, so the
         // caller must interpret it.
         return liRtn;
      } // RemoveFile( QOC ) : int

      /// <summary>
      /// Deletes the CASFileSys object.
      /// </summary>
      internal override void Delete()
      {
         //Attempt to call DLL function.
         try
         {
            // Delete this object by calling DLL method.
            IntPtr lpResults = CASFileSys_Delete( this.m_Object );

         } // try
         
         // Catch any exceptions thrown.
         catch ( System.Exception GeneralError )
         {

            // Throw an ImGearPDFException using the thrown exception.
            ErrorHandler(GeneralError);

         } // catch ( System.Exception e )
         
      } // Delete()

      #endregion

   } // POC
   //APC - C Object Class
   internal class APC : ImGearPDFObject
   {   
      #region Private Constants
		/// <summary>
		/// These file names are joined to the tables folder in the constructor. Renaming one only
		/// changes which file the engine is told to load.
		/// </summary>
		private static readonly string cs_Arial 		= "sane_arial.asn1";
		private static readonly string cs_TrueType 	= "sane_TrueTypeCharWidths.asn1";
		private static readonly string cs_Type1 		= "sane_type1.asn1";
		private static readonly string cs_ToUnicode	= "sane_ToUnicode.js";
      #endregion

      #region Constructor Methods

      /// <summary>
      /// It creates a CPDFEngine object and updates the object pointer.
      /// </summary>
      public APC(int viMaxSize, string vsPath, string vsTables, bool vbValidateCertificate)
      {
	      //Attempt to call DLL function.
         try
         {
	         //Create the interface object
				this.m_Object = CPDFEngine_Create(0, viMaxSize);

				// add any font resource paths
				string lsResources = vsTables;
				// A trailing backslash is added only when it is missing, so "C:\Res" and "C:\Res\"
				// both give "C:\Res\sane_arial.asn1" and no doubled separator appears. A null
				// vsTables throws here, and the exception goes to ErrorHandler.
				if (!(lsResources.EndsWith("\\")))
					lsResources += "\\";
				// The int argument selects which resource kind each file is registered as. The
				// values 0, 1, 2 and -1 pair each table with its own slot, so a file and its
				// number must be changed together.
				CPDFEngine_AddResourcePath( this.m_Object, 0, lsResources + cs_Arial );
				CPDFEngine_AddResourcePath( this.m_Object, 1, lsResources + cs_TrueType );
				CPDFEngine_AddResourcePath( this.m_Object, 2, lsResources + cs_Type1);
				CPDFEngine_AddResourcePath( this.m_Object, -1, lsResources + cs_ToUnicode );

            // add any user-defined paths
            char[] aTrimChar = new char[]{'\\'}; 
            // Unlike the tables folder, the user path has its trailing backslashes removed, so
            // "C:\Fonts\\" is passed as "C:\Fonts". Every trailing backslash goes, not only the
            // last one. A null vsPath throws here.
            string path = vsPath.TrimEnd(aTrimChar);
				// Slot -2 takes the single user-defined search path, registered after the fixed
				// tables and before the engine is initialised.
				CPDFEngine_AddResourcePath( this.m_Object, -2, path);

            // initialize CPDFEngine
            InitializePDF(vbValidateCertificate);
         } // try
         //Catch any exceptions thrown.
         catch ( System.Exception GeneralError )
         {
            //Throw an ImGearPDFException using the thrown exception.
            ErrorHandler(GeneralError);
         } // catch ( System.Exception e )
      } // APC( int, string, string, bool )
      #endregion
   
      #region Properties

      /// <summary>
      /// This manages the number of wrappers around this object. Do not change from C# ...
      /// </summary>
      public int InitializationCount
      {
	      // Each read makes a native call and is not cached, so the value reflects the engine at
	      // the moment it is read. If the call throws and ErrorHandler returns, the property reads
	      // 0.
	      get
	      {
		      //Returned value
		      int lRetVal = 0;

		      //Attempt to call DLL function.
		      try
		      {
			      //Call native method and update variable with returned value.
			      lRetVal = CPDFEngine_GetInitCount(this.m_Object);
		      } // try
		      //Catch any exceptions thrown.
		      catch (System.Exception GeneralError )
		      {
			      //Throw an ImGearPDFException using the thrown exception.
			      ErrorHandler(GeneralError);
		      } // catch ( System.Exception e )

		      //Return value.
		      return lRetVal;
	      }        
      }

      /// <summary>
      /// This manages the thread ID associated with this entry point ... interesting information, but do not change from C#
      /// </summary>
      public int ThreadID
      {
	      // As with InitializationCount, this goes to the engine on every read and yields 0 if the
	      // call throws and ErrorHandler returns.
	      get
	      {
		      //Returned value
		      int lRetVal = 0;

		      //Attempt to call DLL function.
		      try
		      {
			      //Call native method and update variable with returned value.
			      lRetVal = CPDFEngine_GetThreadID(this.m_Object);
		      } // try
		      //Catch any exceptions thrown.
		      catch (System.Exception GeneralError )
		      {
			      //Throw an ImGearPDFException using the thrown exception.
			      ErrorHandler(GeneralError);
		      } // catch ( System.Exception e )

		      //Return value.
		      return lRetVal;
        } // get
      }

      #endregion

      #region DLL Access

      // engine entry points

      /// <summary>
      /// This method controls the talking to the returning of the number of initialization threads.
      /// </summary>
      /// <returns>Returns an integer.</returns>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_GetInitCount")]
      private static extern int CPDFEngine_GetInitCount(IntPtr lpCPDFEngine);

      /// <summary>
      /// This method controls the talking to the returning of the thread ID.
      /// </summary>
      /// <returns>Returns an integer.</returns>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_GetThreadID")]
      private static extern int CPDFEngine_GetThreadID(IntPtr lpCPDFEngine);

      /// <summary>
      /// This method controls the talking to the creation of the CPDFEngine object.
      /// </summary>
      /// <returns>Pointer to a CPDFEngine object.</returns>
      [DllImport( "igPDFnu.dll" , EntryPoint="CPDFEngine_Create" )]
      private static extern IntPtr CPDFEngine_Create( 
														uint vuiReserved,
														int viMaxSize);
      /// <summary>
      /// This method adds a resource path
      /// </summary>
      [DllImport( "igPDFnu.dll", EntryPoint = "CPDFEngine_AddResourcePath" )]
      private static extern void CPDFEngine_AddResourcePath( IntPtr lpCPDFEngine,
	      int viType,
	      [MarshalAs(UnmanagedType.LPStr)]
	      string vspPath);

      /// <summary>
      /// Terminates the interface.
      /// </summary>
      /// <returns>Returns a pointer to the deleted object.</returns>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_Delete")]
      private static extern IntPtr CPDFEngine_Delete(IntPtr vpCPDF);

      /// <summary>
      /// Attempt to handle an unmanaged crash.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDF_HandleCatch")]
      private static extern void CPDF_HandleCatch();

      /// <summary>
      /// Lock the interface for multi-threaded nested calls.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDF_Lock")]
      private static extern void CPDF_Lock();

      /// <summary>
      /// Unlock the interface for multi-threaded nested calls.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDF_Unlock")]
      private static extern void CPDF_Unlock();

      /// <summary>
      /// Initializes the CPDFEngine, indicating whether certificates are to be validated.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_InitializePDF")]
      private static extern void CPDFEngine_InitializePDF( bool vbValidateCertificate, IntPtr vpCPDFEngine);

      /// <summary>
      /// Terminates the interface, allowing for shut-down .. or called by a primary thread.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_TerminatePDF")]
      private static extern void CPDFEngine_TerminatePDF( IntPtr vpCPDFEngine);

      /// <summary>
      /// Adds a trusted X509 certificate.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_AddTrustedCertificate")]
      private static extern void CPDFEngine_AddTrustedCertificate ([MarshalAs(UnmanagedType.LPArray)] Byte[] b, int len );

      /// <summary>
      /// Clears trusted X509 certificates.
      /// </summary>
      [DllImport("igPDFnu.dll", EntryPoint = "CPDFEngine_ClearTrustedCertificates")]
      private static extern void CPDFEngine_ClearTrustedCertificates ();
      #endregion

      #region Methods
		
      /// <summary>
      /// Terminates the interface.
      /// </summary>
      internal override void Delete()
      {
	      //Attempt to call DLL function.
	      try
	      {
		      //Delete this object by calling DLL method.
		      IntPtr lpResults = CPDFEngine_Delete(this.m_Object);
	      } // try
	      //Catch any exceptions thrown.
	      catch ( System.Exception GeneralError )
	      {
		      //Throw an ImGearPDFException using the thrown exception.
		      ErrorHandler(GeneralError);
	      } // catch ( System.Exception e )      
      } // Delete()

      /// <summary>
      /// Attempts to handle a process crash.
      /// </summary>
      internal static void HandleCatch()
      {
	      // Attempt to handle a crash ...
	      CPDF_HandleCatch();
      } // HandleCatch()

      /// <summary>
      /// Locks the interface for multi-thread nested calls.
      /// </summary>
      internal static void Lock()
      {
	      // Lock this for thread safety
	      CPDF_Lock();
      } // Lock()

      /// <summary>
      /// Unlocks the interface for multi-thread nested calls.
      /// </summary>
      internal static void Unlock()
      {
	      // Unlock for thread safety
	      CPDF_Unlock();
      } // Unlock()

      /// <summary>		
      /// Initializes the CPDFEngine .. should be called once from each thread with default settings.
      /// </summary>
      public void InitializePDF(bool vbValidateCertificate)
      {
	      //Attempt to call DLL function.
	      try
	      {
		      // Initialize the system
		      CPDFEngine_InitializePDF(vbValidateCertificate, this.m_Object );
	      } // try
	      //Catch any exceptions thrown.
	      catch (System.Exception GeneralError )
	      {
		      //Throw an ImGearPDFException using the thrown exception.
		      ErrorHandler(GeneralError);
	      } // catch ( System.Exception e )      
      } // InitializePDF()

      /// <summary>		
      /// Terminates the CPDF Engine .. must be called once for each InitializePDF call from each thread.
      /// </summary>
      public void TerminatePDF()
      {
	      //Attempt to call DLL function.
	      try
	      {
		      // Terminate the system
		      CPDFEngine_TerminatePDF(this.m_Object);
	      } // try
	      //Catch any exceptions thrown.
	      catch (System.Exception GeneralError )
	      {
		      //Throw an ImGearPDFException using the thrown exception.
		      ErrorHandler(GeneralError);
	      } // catch ( System.Exception e )      
      } // TerminatePDF()

      /// <summary>
      /// The CPDFEngine_ClearTrustedCertificates and CPDFEngine_AddTrustedCertificate functions
      /// allow clearing of the trusted X509 certificate list and addition of trusted X509 certificates.
      /// </summary>
      public static void AddTrustedX509Certificates ()
      {
		  // The native trusted list is cleared first, so each call replaces it with the current
		  // contents of ImGearPDF.TrustedCertificates instead of adding to what an earlier call
		  // left behind. With an empty collection the engine ends up with no trusted certificates
		  // at all.
		  CPDFEngine_ClearTrustedCertificates ();
		  // This method is static and works on no engine handle, so the trusted list it fills is
		  // shared native state and not tied to any one APC instance.
		  X509Certificate2Enumerator ce = ImGearPDF.TrustedCertificates.GetEnumerator();
		  while (ce.MoveNext())
		  {
			  X509Certificate2 c = ce.Current;
			  // X509ContentType.Cert exports only the public certificate as DER bytes, never the
			  // private key, so the native side receives one encoded certificate for each call.
			  Byte[] b = c.Export(X509ContentType.Cert);
			  // The length is passed separately because a managed array marshalled as LPArray
			  // reaches native code as a bare pointer with no size of its own.
			  CPDFEngine_AddTrustedCertificate(b, b.Length);
		  }
      } // AddTrustedX509Certificates

      #endregion
   } // APC

   //BPC - C Object Class
   internal sealed class BPC : ImGearPDFObject
      {   
         #region Constructor Methods

         /// <summary>
         /// Creates a CCosDoc wrapper object, encapsulating the input CCosDoc
         /// pointer.
         /// </summary>
         /// <param name="vpDoc">CCosDoc pointer that the wrapper object will encapsulate.
         /// </param>
         internal BPC ( IntPtr vpDoc )
         {
            // Update the object pointer.
		      this.m_Object = vpDoc;

         } // BPC( IntPtr )

         #endregion

         #region DLL Access
         /// <summary>
         /// This entry point releases the document handle wrapped by BPC. BPC never creates that
         /// handle itself and only receives it through its constructor.
         /// </summary>
         [DllImport("igPDFnu.dll", EntryPoint="CCosDoc_Release")]
         private static extern void CCosDoc_Release(IntPtr vhPDFDoc);
         #endregion

         #region Methods

         /// <summary>
         /// Releases the CCosDoc object.
         /// </summary>
         internal override void Delete()
         {
            // A zero handle is skipped, so calling Delete on a wrapper built around IntPtr.Zero
            // never reaches the native release. Nothing here resets m_Object, so a second Delete
            // on a non-zero handle passes the same pointer to CCosDoc_Release again.
            if (!IntPtr.Zero.Equals(this.m_Object)) CCosDoc_Release(this.m_Object);
         } // Delete()
         #endregion
      } //class BPC
}//namespace A
