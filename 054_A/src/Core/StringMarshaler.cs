using System.Text;

namespace Core
{
    /// <summary>
    /// Class used to marshal string across C# and Native code
    /// </summary>
    class StringMarshaler : System.Runtime.InteropServices.ICustomMarshaler
    {
        // Set the marshalling operation: this will be overwritten by GetInstance
        string m_cookie = string.Empty;

        // Managed object that is not a string, kept for its cleanup
        object m_managedObject;

        // Current allocated number of unmanaged objects
        int m_iAllocatedUnmanagedObjectsCount;

        // Encoding of native strings: 4-byte characters on Linux, 2-byte characters elsewhere
        static System.Text.Encoding encoding = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux) ? System.Text.Encoding.UTF32 : System.Text.Encoding.Unicode;
        /// <summary>
        /// Native strings end with a 4-byte zero on Linux and a 2-byte zero elsewhere, so the
        /// reader in MarshalNativeToManaged scans in steps of that width.
        /// </summary>
        static bool nullEndingNeeded = System.Runtime.InteropServices.RuntimeInformation.IsOSPlatform(System.Runtime.InteropServices.OSPlatform.Linux);

        // Return an IntPtr with the native representation of a string
        public System.IntPtr MarshalManagedToNative(object managedObject)
        {
            // Process the incoming object representing a string
            if (managedObject == null)
                return System.IntPtr.Zero;
            // This marshaller only supports string (of System.String or System.Text.StringBuilder types)            
            else if (!(managedObject is string) && !(managedObject is StringBuilder))
            {
                // The object is kept so MarshalNativeToManaged can call its cleanup method later;
                // no buffer is allocated and the native side gets a zero pointer.
                m_managedObject = managedObject;
                return System.IntPtr.Zero;
            }

            // Vars
            byte[] szBytes; // Byte array representing the string. The array is used to store the string to native buffer
            // Both string and StringBuilder are encoded with a terminator appended, so the native
            // reader finds the end. With UTF-32, "ab" becomes 12 bytes: 4 per character plus 4 for
            // the terminator.
            if (managedObject is string)
                szBytes = encoding.GetBytes((string)managedObject + hb.ResourceStrings.NullTerminator()); // always add a null char to ensure that the string returned has no trailing characters
            else
                szBytes = encoding.GetBytes(((StringBuilder)managedObject).ToString() + hb.ResourceStrings.NullTerminator()); // always add a null char to ensure that the string returned has no trailing characters

            // The buffer size is the byte count of the encoded string including its terminator,
            // and the buffer is freed only through CleanUpNativeData.
            System.IntPtr ptrUnmanagedBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(szBytes.Length);
            // copy the byte array to the unmanaged buffer
            System.Runtime.InteropServices.Marshal.Copy(szBytes, 0, ptrUnmanagedBuffer, szBytes.Length);

            // record the cookie used to free memory
            m_cookie = hb.ResourceStrings.FreeCookie();

            // track the number of allocated buffers
            m_iAllocatedUnmanagedObjectsCount++;

            // Returns the native pointer to the newly allocated buffer
            return ptrUnmanagedBuffer;
        }

        // Return a default managed object given the native pointer: used during marshalling of return value.
        public object MarshalNativeToManaged(System.IntPtr pNativeData)
        {
            // The count is kept in bytes, not characters, because it is used as the read offset
            // and as the copy length.
            int characterCount = 0;
            // Determine the number of bytes in the buffer by looking for a null character
            if (nullEndingNeeded)
            {
                // With 4-byte characters, a string of 3 characters stops at offset 12 and copies
                // 12 bytes. A buffer with no zero value would be read past its end.
                while (System.Runtime.InteropServices.Marshal.ReadInt32(pNativeData, characterCount) != 0)
                {
                    characterCount = characterCount + 4;
                }
            }
            else
            {
                while (System.Runtime.InteropServices.Marshal.ReadInt16(pNativeData, characterCount) != 0)
                {
                    characterCount = characterCount + 2;
                }
            }

            // Create a managed buffer
            byte[] pSrc = new byte[characterCount];

            // Copy unmanaged data to the managed buffer
            System.Runtime.InteropServices.Marshal.Copy(pNativeData, pSrc, 0, characterCount);

            // Cleanup of the kept object runs only on Linux and only while exactly one buffer from
            // this instance is outstanding.
            try
            {

                if (nullEndingNeeded && m_managedObject != null && m_iAllocatedUnmanagedObjectsCount == 1)
                {
                    InvokeCleanupMethod(m_managedObject);
                }
            }
            catch (System.Exception e)
            {
                // Release the native data before passing the error on
                CleanUpNativeData(pNativeData);
                // "throw e" resets the stack trace of the original exception to this line.
                throw e;
            }


            // Return a valid string
            return encoding.GetString(pSrc);
        }

        // Release unmanaged memory allocated by MarshalManagedToNative and MarshalNativeToManaged.
        // This is usually called automatically by the runtime.
        public void CleanUpNativeData(System.IntPtr pNativeData)
        {
            // An empty cookie means GetInstance got no cookie or was never used, so nothing is
            // freed.
            if (m_cookie == null || m_cookie == "")
                return;
            // Memory is freed only for the free cookie, which MarshalManagedToNative sets after
            // allocating. The count falls in step with each buffer released.
            if (m_cookie != hb.ResourceStrings.KeepCookie() && m_cookie == hb.ResourceStrings.FreeCookie())
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pNativeData);
                m_iAllocatedUnmanagedObjectsCount--;
            }
        }

        /// <summary>
        /// Convert a native string pointer into a managed string.
        /// </summary>
        /// <param name="szNativeAnsi">Pointer to a native character data.</param>
        /// <returns>String data.</returns>
        public string ReadStringAndRelease(System.IntPtr szNativeAnsi)
        {
            // Convert unmanaged pointer to a managed string
            string sz = MarshalNativeToManaged(szNativeAnsi).ToString();

            // Release unmanaged data allocated by MarshalNativeToManaged
            this.CleanUpNativeData(szNativeAnsi);

            // The pointer is released through CleanUpNativeData, so it frees memory only when this
            // instance holds the free cookie.
            return sz;
        }

        // Destroy a managed object...nothing to do
        public void CleanUpManagedData(object managedObj)
        {
        }

        // Return the size (in bytes) of the underlying object encapsulated by the class
        // Returning -1 means we are using unknown size (variable size)
        public int GetNativeDataSize()
        {
            // -1 tells the interop runtime the native size varies with the string.
            return -1;
        }

        /// <summary>
        /// Inserts the given number of terminator characters at the start of the StringBuilder object.
        /// </summary>
        /// <param name="iNumChars"></param>
        /// <param name="strDest"></param>
        public void PadBuilder(int iNumChars, ref System.Text.StringBuilder strDest)
        {
            // Each pass inserts one terminator at index 0, so n passes add n leading terminators
            // and shift the existing text right.
            for (int i = 0; i < iNumChars; i++)
            {
                strDest.Insert(0, hb.ResourceStrings.NullTerminator());
            }
        }

        // Call the non-public cleanup method on the PDF object to free the unmanaged object 
        public void InvokeCleanupMethod(object managedObject)
        {

            // The method is looked up among non-public instance methods. If the type has none by
            // that name, nothing happens.
            System.Reflection.MethodInfo disposeMethod = managedObject.GetType().GetMethod(hb.ResourceStrings.DisposeMethodName(), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (disposeMethod != null)
            {
                // The single argument false is passed to the found method.
                disposeMethod.Invoke(managedObject, new object[] { false });
            }
        }

        // This method is called by interop services to create the custom marshaler.
        // The (optional) cookie is the value specified in the MarshalCookie 
        // field on the MarshalAs attribute for the marshaled parameter.
        [System.Reflection.Obfuscation(Exclude = true)]
        public static System.Runtime.InteropServices.ICustomMarshaler GetInstance(string cookie)
        {
            // A new instance is made per call, so the cookie, kept object and allocation count
            // belong to that marshaler only.
            return new StringMarshaler() { m_cookie = cookie };
        }
    }
}
