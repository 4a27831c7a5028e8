/*
 * Supplies behaviour shared by annotation marks: notifications for property changes, moves,
 * rotations, flips and scales; user data as an object and as string pairs; undo history grouping
 * via the parent group's page; building marks from XML records and converting legacy mark classes;
 * hit testing, selection drawing, and integer geometry for rotating, flipping and scaling. User
 * data becomes text through SoapFormatter and returns through a binder that limits which types may
 * be created. Many accessors call CheckAccess first, so an attached access controller can veto
 * reads and edits by throwing. The pixel hit test draws the mark, optionally with its selection,
 * into a black bitmap in White mode and reads one pixel.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.IO;
using System.Collections;
using System.Collections.ObjectModel;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.ART {
    using global::ImageGear.ART.XML;
	
	/// <summary>
	/// Represents a general mark functionality
	/// </summary>
	public abstract partial class  ImGearARTMark : ImGearARTSelection, ICloneable, INotifyPropertyChanged {

		//** UserData
		[NonSerializedAttribute] private int		m_Id       = -1;

		//** SecureObject
		[NonSerializedAttribute] private ImGearARTAccessController	 m_AccessController;
		/// <summary>
		/// Secure-object data. Unlike the access controller above, it has no NonSerialized
		/// attribute, so it is written with the mark. Clone gives the copy a Clone of it rather
		/// than sharing this instance.
		/// </summary>
		private ImGearARTSecureObjectData m_SecureObjectData;

		//** Composite Mark
		[NonSerializedAttribute] private ImGearARTGroup    m_ParentGroup = null;

		/// <summary>
		/// Captures the global legacy appearance flag when the instance is constructed, so later
		/// changes to ImGearART.IsLegacyAppearanceModeEnabled do not affect marks already created;
		/// the IsLegacyAppearanceModeEnabled property below only reads this copy.
		/// </summary>
		[NonSerializedAttribute] private bool m_IsLegacyAppearanceModeEnabled = ImGearART.IsLegacyAppearanceModeEnabled;

		//** Selection appearance
		internal const int SelectionPointSize = 4;
		/// <summary>
		/// SelectionPointSize is the side, in view pixels, of each square DrawSelection draws for a
		/// PointList selection; SelectionFrameWidth is the pen width of the frame it draws for a
		/// Rectangle selection.
		/// </summary>
		internal const int SelectionFrameWidth = 4;

		/// <summary>
		/// Selection colors used by DrawSelection. The fill color paints the inside of point
		/// squares and one color of the checkerboard frame; the border color paints point outlines
		/// and the other checkerboard color. In White mode the frame ignores both and is drawn
		/// solid white.
		/// </summary>
		internal Color m_SelectionFillColor = Color.White;
		internal Color m_SelectionBorderColor = Color.Blue;

		#region Abstract Members
		/// <summary>
		/// Gets the type of the mark.
		/// </summary>
		public abstract ImGearARTMarkType Type { get; }

		/// <summary>
		/// Moves the mark by the specified offsets.
		/// </summary>
		/// <param name="offsetX">The horizontal offset.</param>
		/// <param name="offsetY">The vertical offset.</param>
		public abstract void Move(int offsetX, int offsetY);

		/// <summary>
		/// Gets or sets a value indicating whether the mark is visible.
		/// </summary>
		public abstract bool Visible { get; set; }

		/// <summary>
		/// Gets the bounds of the mark.
		/// </summary>
		public abstract ImGearRectangle Bounds { get; }

		internal abstract void ResetState();

		internal abstract void ApplyState(A.NB state);

		internal abstract object GetState();

		/// <summary>
		/// Called from the typed constructor before derived constructor bodies run, and from
		/// FromLegacyMark for ARROW before that mark is written out.
		/// </summary>
		internal abstract void VersionInitialize(ImGearARTMarkType markType);

		/// <summary>
		/// Draws the mark itself onto the given Graphics; HitTest calls it with an off-screen
		/// bitmap's Graphics, and Draw(renderingArgs) calls it with the one obtained from the host.
		/// </summary>
		internal abstract void Draw(A.MB renderingArgs, Graphics g);
		#endregion

		#region Construction
		/// <summary>
		/// Create a base mark object.
		/// </summary>
		internal ImGearARTMark() { 
			// Runs the library's global initialization; the typed constructor below takes a
			// different path and calls VersionInitialize instead.
			ImGearART.GlobalInitialize();
		}

		/// <summary>
		/// Create a base mark object.
		/// </summary>
		/// <param name="markType">The type of the mark object.</param>
		internal ImGearARTMark( ImGearARTMarkType markType ) {
			// VersionInitialize is abstract, so this dispatches to the derived override before the
			// derived constructor body runs; that override sees only the derived class's field
			// initializers, not state its constructor would set.
			VersionInitialize( markType );
		}
        #endregion

        #region INotifyPropertyChanged Support

        /// <summary>
        /// The handler fields for every event here are NonSerialized, so subscribers are not
        /// serialized with the mark.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler m_PropertyChanged;

        /// <summary>
        /// Occurs when one of the mark's properties has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Explicit accessors keep the handler in a private field that OnPropertyChanged can
            // invoke. Delegate.Combine appends the handler, Delegate.Remove drops its last
            // occurrence, and the field returns to null once every handler is gone.
            add
            {
                m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Combine(m_PropertyChanged, value);
            }

            remove
            {
                m_PropertyChanged = (PropertyChangedEventHandler)Delegate.Remove(m_PropertyChanged, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of the property which has been modified.</param>
        protected void OnPropertyChanged(string name)
        {
            // Raises only the standard event; the three-argument overload is the one that also
            // reaches ARTPropertyChanged listeners.
            if (m_PropertyChanged != null)
                m_PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #endregion

        #region ARTPropertyChanged Event

        /// <summary>
        /// Separate handler field for the internal event that carries old and new values;
        /// OnPropertyChanged(name, oldValue, newValue) raises it for every name.
        /// </summary>
        [NonSerialized]
        private ARTPropertyChangedEventHandler m_PropertyChangedEx;

        /// <summary>
        /// Occurs when one of the mark's properties has changed.
        /// </summary>
        protected internal event ARTPropertyChangedEventHandler ARTPropertyChanged
        {
            add
            {
                m_PropertyChangedEx = (ARTPropertyChangedEventHandler)Delegate.Combine(m_PropertyChangedEx, value);
            }

            remove
            {
                m_PropertyChangedEx = (ARTPropertyChangedEventHandler)Delegate.Remove(m_PropertyChangedEx, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="ARTPropertyChanged"/> event.
        /// </summary>
        /// <param name="name">The name of the property which has been modified.</param>
        /// <param name="oldValue">The old value of the property which has been modified.</param>
        /// <param name="newValue">The new value of the property which has been modified.</param>
        protected void OnPropertyChanged(string name, object oldValue, object newValue)
        {
            // A dotted name, such as "Font.Size", reaches only ARTPropertyChanged, while a name
            // without a dot goes to both events. IndexOf is called on name only when a standard
            // handler is attached, and then name must not be null.
            if ((m_PropertyChanged != null) && (name.IndexOf('.') == -1))
                m_PropertyChanged(this, new PropertyChangedEventArgs(name));

            // Raised after the standard event and regardless of the dot test, with the old and new
            // values boxed into ImGearARTPropertyChangedEventArgs.
            if (m_PropertyChangedEx != null)
                m_PropertyChangedEx(this, new ImGearARTPropertyChangedEventArgs(name, oldValue, newValue));
        }

        #endregion

        #region MarkMoved Event

        /// <summary>
        /// Handler field for MarkMoved; OnMarkMoved is its only raiser here.
        /// </summary>
        [NonSerialized]
        private ImGearARTMarkMoveEventHandler m_MarkMovedEvent;

        /// <summary>
        /// Occurs after the mark's position has been changed by calling the mark's Move method.
        /// </summary>
        public event ImGearARTMarkMoveEventHandler MarkMoved
        {
            add
            {
                m_MarkMovedEvent = (ImGearARTMarkMoveEventHandler) Delegate.Combine(m_MarkMovedEvent, value);
            }
            remove
            {
                m_MarkMovedEvent = (ImGearARTMarkMoveEventHandler) Delegate.Remove(m_MarkMovedEvent, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="MarkMoved"/> event.
        /// </summary>
        /// <param name="offsetX">The horizontal offset of the mark.</param>
        /// <param name="offsetY">The vertical offset of the mark.</param>
        protected void OnMarkMoved(int offsetX, int offsetY)
        {
            // The offsets are passed through as given, not recomputed from Bounds. Nothing is
            // raised when no handler is attached.
            if (m_MarkMovedEvent != null)
                m_MarkMovedEvent(this, new ImGearARTMarkMoveEventArgs(offsetX, offsetY));
        }

        #endregion

        #region MarkRotated Event

        [NonSerialized]
        private ImGearARTMarkRotateEventHandler m_MarkRotatedEvent;

        /// <summary>
        /// Occurs after the mark's position has been changed by calling the mark's Rotate method.
        /// </summary>
        public event ImGearARTMarkRotateEventHandler MarkRotated
        {
            add
            {
                m_MarkRotatedEvent = (ImGearARTMarkRotateEventHandler) Delegate.Combine(m_MarkRotatedEvent, value);
            }
            remove
            {
                m_MarkRotatedEvent = (ImGearARTMarkRotateEventHandler) Delegate.Remove(m_MarkRotatedEvent, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="MarkRotated"/> event.
        /// </summary>
        /// <param name="center">The point where the mark was rotated.</param>
        /// <param name="rotationAngle">The angle of mark rotation.</param>
        protected void OnMarkRotated(ImGearPoint center, ImGearRotationValues rotationAngle)
        {
            // Passes center and angle through untouched; with no subscriber, no event arguments
            // are created.
            if (m_MarkRotatedEvent != null)
                m_MarkRotatedEvent(this, new ImGearARTMarkRotateEventArgs(center, rotationAngle));
        }

		#endregion

        #region MarkFlipped Event

        [NonSerialized]
        private ImGearARTMarkFlipEventHandler m_MarkFlippedEvent;

        /// <summary>
        /// Occurs after the mark has been flipped by calling the mark's Flip method.
        /// </summary>
        public event ImGearARTMarkFlipEventHandler MarkFlipped
        {
            add
            {
                m_MarkFlippedEvent = (ImGearARTMarkFlipEventHandler) Delegate.Combine(m_MarkFlippedEvent, value);
            }
            remove
            {
                m_MarkFlippedEvent = (ImGearARTMarkFlipEventHandler) Delegate.Remove(m_MarkFlippedEvent, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="MarkFlipped"/> event.
        /// </summary>
        /// <param name="center">The point where the mark was flipped.</param>
        /// <param name="flipMode">The direction where the mark was flipped.</param>
        protected void OnMarkFlipped(ImGearPoint center, ImGearFlipModes flipMode)
        {
            // Same pattern as OnMarkRotated, with the flip mode in place of the angle.
            if (m_MarkFlippedEvent != null)
                m_MarkFlippedEvent(this, new ImGearARTMarkFlipEventArgs(center, flipMode));
        }

        #endregion

        #region MarkScaled Event

        [NonSerialized]
        private ImGearARTMarkScaleEventHandler m_MarkScaledEvent;

        /// <summary>
        /// Occurs after the mark has been scaled by calling the mark's Scale method.
        /// </summary>
        public event ImGearARTMarkScaleEventHandler MarkScaled
        {
            add
            {
                m_MarkScaledEvent = (ImGearARTMarkScaleEventHandler) Delegate.Combine(m_MarkScaledEvent, value);
            }
            remove
            {
                m_MarkScaledEvent = (ImGearARTMarkScaleEventHandler) Delegate.Remove(m_MarkScaledEvent, value);
            }
        }

        /// <summary>
        /// Raises the <see cref="MarkScaled"/> event.
        /// </summary>
        /// <param name="scaleX">The horizontal scale factor.</param>
        /// <param name="scaleY">The vertical scale factor.</param>
        protected void OnMarkScaled(double scaleX, double scaleY)
        {
            // The factors are reported as given, so a call with 1.0 for both still raises the
            // event.
            if (m_MarkScaledEvent != null)
                m_MarkScaledEvent(this, new ImGearARTMarkScaleEventArgs(scaleX, scaleY));
        }

        #endregion

        #region User Data Support
        /// <summary>
        /// Gets or sets a mark identifier.
        /// </summary>
        public int Id {
			// Id starts at -1 from the field initializer, and the getter performs no access check,
			// unlike UserData.
			get {
				return m_Id;
			}
			// Only internal code assigns identifiers.
			internal set {
				m_Id = value;
			}
		}

		/// <summary>
		/// Gets or sets a custom object associated with the mark object.
		/// </summary>
		public virtual object UserData {
            get
            {
                // Reading requires View rights; a denying access controller makes CheckAccess
                // throw ImGearARTAccessDeniedException.
                CheckAccess(ImGearARTAccessRights.View);
                return m_UserData;
            }
            set
            {
                // Uses the object != operator, which compares references. Assigning the same
                // instance is ignored, but two separate boxes of the value 5 count as a change and
                // raise notifications.
                if (m_UserData != value)
                {
                    // Edit rights are checked only when the value differs, so writing back the
                    // current instance never throws.
                    CheckAccess(ImGearARTAccessRights.Edit);
                    // Reads the old value through the getter, which repeats the View check. With a
                    // controller that grants Edit but not View, this line throws before the field
                    // changes.
                    object oldValue = UserData;
                    m_UserData = value;
                    // Sent through the three-argument overload, so both standard and
                    // ARTPropertyChanged listeners hear of it, the latter with the old and new
                    // objects.
                    OnPropertyChanged(ImGearARTUtils.UserData, oldValue, value);
                }
			}
		}

        /// <summary>
        /// NonSerialized, so a formatter writing the mark skips it; GetUserData and SetUserData
        /// convert it to and from text instead.
        /// </summary>
        [NonSerialized]
        internal Object m_UserData = null;

        /// <summary>
        /// Gets a IDictionary object that contains a custom, associated string pairs.
        /// </summary>
        public IDictionary<string, string> UserDataAttributes
        {
            get
            {
                // Returns the live dictionary, not a copy, so callers can add or remove pairs
                // directly after passing the View check; no Edit check applies to those changes.
                CheckAccess(ImGearARTAccessRights.View);
                return m_UserDataAttributes;
            }
        }

        /// <summary>
        /// Starts as an empty dictionary. SetUserDataAttributes replaces the whole dictionary, so
        /// references obtained earlier from UserDataAttributes then point to the old one.
        /// </summary>
        internal Dictionary<string, string> m_UserDataAttributes = new Dictionary<string, string>();

        /// <summary>
        /// Text form of UserData after a View check; the empty string stands both for null and for
        /// a type that Serialize refuses.
        /// </summary>
        internal String GetUserData()
        {
            CheckAccess(ImGearARTAccessRights.View);
            return Serialize(m_UserData);
        }

		/// <summary>
		/// Produces the SOAP XML text of p_UserData, decoded as UTF-8 with trailing NUL characters
		/// removed. Returns String.Empty for null and for a runtime type that fails either
		/// serializability test. On SerializationException it raises a warning and still returns
		/// String.Empty; other exceptions from the formatter propagate after the stream is closed.
		/// </summary>
		internal static String Serialize(Object p_UserData) {
			// prepare data
			String sOut = String.Empty;
			if (p_UserData != null) {
				MemoryStream pOutStream = new MemoryStream();

				// Both tests look at the runtime type of the object, not the declared one. If
				// either fails, the method returns String.Empty without calling the formatter.
				bool bUserDataIsSerializable = (Attribute.IsDefined(p_UserData.GetType(), typeof(System.SerializableAttribute)));
				if (!bUserDataIsSerializable) return sOut;

	#pragma warning disable 619
				bool bIsSerializable = p_UserData.GetType().IsSerializable;
	#pragma warning restore 619
				if (!bIsSerializable) return sOut;

				// serialize the object
				try {
					SoapFormatter x = new SoapFormatter();
					// Writes the complete SOAP envelope into the memory stream. ToArray below
					// copies the whole buffer whatever the stream position, so the Seek does not
					// change the result.
					x.Serialize(pOutStream, p_UserData);
					// prepare the return value
					// move to the beginning of the stream
					pOutStream.Seek(0, SeekOrigin.Begin);

					// convert stream to a string value
					byte[] bytes = pOutStream.ToArray();
					// A default UTF8Encoding replaces invalid byte sequences rather than throwing,
					// so decoding itself does not fail.
					sOut = new String(new UTF8Encoding().GetChars(bytes, 0, bytes.GetLength(0)));
					// Strips NUL characters from the end only; embedded NULs are kept.
					sOut = sOut.TrimEnd(new char[] {'\0'});
				}
				catch (SerializationException)
				{
                    // sOut stays empty, so apart from the warning a failed serialization looks the
                    // same as null user data.
                    ImGearWarning.Raise(ImGearErrorCodes.EXCEPTION_ART_USER_DATA_FAIL_SERIALIZATION, SERIALIZING_USER_DATA_FAILED_TEXT);
				}
				finally
				{
					// cleanup
					pOutStream.Close();
				}
			}

			return sOut;
		}

		/// <summary>
		/// Replaces the user data object after an Edit check. Unlike the UserData setter, it
		/// compares nothing with the old value and raises no change events.
		/// </summary>
		internal void SetUserData(String p_UserData) {
            CheckAccess(ImGearARTAccessRights.Edit);
            m_UserData = Deserialize(p_UserData);
        }

        /// <summary>
        /// Inverse of Serialize. Null or empty text gives null; otherwise the UTF-8 bytes are read
        /// back by a SoapFormatter that resolves types through UserDataBinder. A
        /// SerializationException raises a warning and yields null, and any other exception yields
        /// the input string itself.
        /// </summary>
        internal static object Deserialize(String p_UserData)
        {
            // prepare data
            object newData = null;

            if (p_UserData != null)
            {
                if (p_UserData.Length > 0)
                {
                    // create new stream containing object data
                    MemoryStream pInpStream = new MemoryStream();
                    // Uses the same encoding Serialize decodes with, so its text turns back into
                    // the bytes the formatter wrote.
                    byte[] bytes = new UTF8Encoding().GetBytes(p_UserData);

                    // write object data to descriptor's stream 
                    pInpStream.Write(bytes, 0, bytes.GetLength(0));

                    // point to the begin of the stream
                    pInpStream.Seek(0, SeekOrigin.Begin);

                    // un-serialize object
                    try
                    {
                        SoapFormatter x = new SoapFormatter();
                        // Every type named in the payload goes through UserDataBinder.BindToType,
                        // which throws SerializationException for a name it cannot resolve or does
                        // not allow.
                        x.Binder = new UserDataBinder();
                        newData = x.Deserialize(pInpStream);
                    }
                    catch (SerializationException)
                    {
                        ImGearWarning.Raise(ImGearErrorCodes.EXCEPTION_ART_USER_DATA_FAIL_DESERIALIZATION, DESERIALIZING_USER_DATA_FAILED_TEXT);
                    }
                    catch (Exception)  // keep the raw string since some legacy mark may not have proper user data
                    {
                        // Keeps the text itself as the user data, so UserData then returns a
                        // string rather than null.
                        newData = p_UserData;
                    }
                    finally
                    {
                        // cleanup
                        pInpStream.Close();
                    }
                }
            }

            return newData;
        }

        /// <summary>
        /// Limits the types read from user data to the application's own types (those outside
        /// mscorlib and the global assembly cache) and, of the framework's, to value types, strings
        /// and the non-generic collections, and arrays of these.
        /// </summary>
        private sealed class UserDataBinder : SerializationBinder
        {
            /// <summary>
            /// Resolves the assembly-qualified name with Type.GetType, which is told not to throw.
            /// A null result, or a type that IsAllowed rejects, ends deserialization with
            /// SerializationException naming the type. Example: System.Int32 from the core library
            /// resolves and passes as a value type.
            /// </summary>
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                System.Type type = System.Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Unexpected type in user data: " + typeName);
                return type;
            }

            private static bool IsAllowed(System.Type type)
            {
                // An array is judged by its innermost element type: int[][] is judged as int, and
                // string[] as string.
                while (type.IsArray)
                    type = type.GetElementType();
                // A type from an assembly that is neither the core library holding System.Object
                // nor loaded from the global assembly cache is accepted with no further test.
                if (type.Assembly != typeof(object).Assembly && !type.Assembly.GlobalAssemblyCache)
                    return true;
                // Core-library and GAC types pass only as value types, string, or types whose
                // namespace is exactly System.Collections. System.Collections.Generic types
                // therefore fail, because the namespace comparison is exact.
                return type.IsValueType || type == typeof(string) || type.Namespace == "System.Collections";
            }
        }

        internal void SetUserDataAttributes(ImGearARTMarkXML p_xml)
        {
            // Replaces the attribute dictionary with a fresh one built from the XML record rather
            // than merging into it.
            m_UserDataAttributes = ReadUserDataAttributes(p_xml);
        }

        /// <summary>
        /// Builds a new dictionary from the record's key/value items in array order, and a null
        /// item array gives an empty dictionary. Dictionary.Add throws ArgumentException on a
        /// repeated key and ArgumentNullException on a null key, so either stops the read.
        /// </summary>
        static Dictionary<string, string> ReadUserDataAttributes(ImGearARTMarkXML p_xml)
        {
            Dictionary<string, string> userDataAttributes = new Dictionary<string, string>();

            if (p_xml.UserDataAttributes != null)
            {
                for (int i = 0; i < p_xml.UserDataAttributes.Length; ++i)
                {
                    userDataAttributes.Add(p_xml.UserDataAttributes[i].Key, p_xml.UserDataAttributes[i].Value);
                }
            }

            return userDataAttributes;
        }

        /// <summary>
        /// Replaces p_xml.UserDataAttributes with a new array sized to the current pair count and
        /// fills it in dictionary enumeration order. An empty dictionary writes a zero-length
        /// array, not null, which ReadUserDataAttributes reads back as an empty dictionary.
        /// </summary>
        internal void WriteUserDataAttributes(ImGearARTMarkXML p_xml)
        {
            p_xml.UserDataAttributes = new ImGearARTUserDataDictionaryItemXML[m_UserDataAttributes.Count];
            // i tracks the array slot, because foreach over a dictionary supplies no index.
            int i = 0;
            foreach (KeyValuePair<string, string> kvp in m_UserDataAttributes)
            {
                p_xml.UserDataAttributes[i] = new ImGearARTUserDataDictionaryItemXML();
                p_xml.UserDataAttributes[i].Key = kvp.Key;
                p_xml.UserDataAttributes[i].Value = kvp.Value;
                i++;
            }
        }

		#endregion

		#region for undo/redo support
		/// <summary>
		/// Asks the page history to hold off logging and returns its answer; with no parent group
		/// or no page it does nothing and returns false. The (object) casts force a reference
		/// comparison with null, bypassing any == operator the page type overloads.
		/// </summary>
		internal bool BeginMarkHistoryTransaction() {
            bool result = false;

            if ((ParentGroup != null) &&
                ((object) ParentGroup.ParentPage != null))
            {
                result = ParentGroup.ParentPage.History.HoldoffLogging();
            }

			return result;
		}

		/// <summary>
		/// Counterpart of BeginMarkHistoryTransaction: resumes logging on the same page history and
		/// returns its answer, or returns false when there is no group or page.
		/// </summary>
		internal bool EndMarkHistoryTransaction() {
            bool result = false;

            if ((ParentGroup != null) &&
                ((object)ParentGroup.ParentPage != null))
            {
                result = ParentGroup.ParentPage.History.ResumeLogging();
            }

            return result;
		}
		
		/// <summary>
		/// Starts history grouping only when it is not already on, and returns true only in that
		/// case. A false result means either no group or page, or grouping already active.
		/// </summary>
		internal bool BeginMarkGroupedHistoryTransaction() {
            bool result = false;

            if ((ParentGroup != null) &&
                ((object)ParentGroup.ParentPage != null))
            {
                result = !ParentGroup.ParentPage.History.IsGroupingHistoryOn;

                if (result)
                {
                    ParentGroup.ParentPage.History.BeginGroupingHistory();
                }
            }

            return result;
        }

		/// <summary>
		/// Ends grouping whenever it is on, whichever Begin call started it, and returns whether it
		/// was on.
		/// </summary>
		internal bool EndMarkGroupedHistoryTransaction() {
            bool result = false;

            if ((ParentGroup != null) &&
                ((object)ParentGroup.ParentPage != null))
            {
                result = ParentGroup.ParentPage.History.IsGroupingHistoryOn;

                if (result)
                {
                    ParentGroup.ParentPage.History.EndGroupingHistory();
                }
            }

            return result;
		}
		#endregion

        /// <summary>
        /// Gets the <see cref="ImGearARTGroup"/> object which contains this mark, or null
        /// if this mark is not a member of a <see cref="ImGearARTGroup"/>.
        /// </summary>
        public ImGearARTGroup ParentGroup {
			get { return m_ParentGroup; }
			// Set only by internal code; the history transaction methods above reach the page
			// through this reference, so a mark with no group touches no history.
			internal set { m_ParentGroup = value; }
		}

        /// <summary>
        /// Gets a value indicating whether the mark should behave as previous release.
        /// </summary>
        internal bool IsLegacyAppearanceModeEnabled
        {
            get
            {
                return m_IsLegacyAppearanceModeEnabled;
            }
        }

		/// <summary>
		/// Scales the size of paintBounds by the horizontal DPI of g relative to 96 and adds one to
		/// each dimension; the location is kept, and the height uses the same horizontal factor.
		/// Example: at DpiX 144 the factor is 1.5, so 100 by 50 becomes 150 by 75, then 151 by 76.
		/// </summary>
		internal static RectangleF ConvertCoordinates(RectangleF paintBounds, Graphics g)
		{
			RectangleF h = paintBounds;
                        
			// DpiX is a float, so the division keeps fractions: 120 DPI gives 1.25.
			float scaleX = g.DpiX / 96;
			h.Width = h.Width * scaleX;
			h.Height = h.Height * scaleX;
            h.Width++;
            h.Height++;

			return h;
		}
		#region Operations

        /// <summary>
        /// Rotates a mark 90, 180 or 270 degrees around the specified point.
        /// </summary>
        /// <param name="center">A point in center of rotation.</param>
        /// <param name="rotationAngle">A <see cref="ImGearRotationValues"/> enumeration value specifying the angle of rotation.</param>
        public virtual void Rotate(ImGearPoint center, ImGearRotationValues rotationAngle) {} 
        /// <summary>
        /// Flips a mark horizontally or vertically around the specific point.
        /// </summary>
        /// <param name="center">A point used as the center of flipping</param>
        /// <param name="flipMode">A <see cref="ImGearFlipModes"/> value which indicates
        /// the type of flipping.</param>
        public virtual void Flip(ImGearPoint center, ImGearFlipModes flipMode) { }
		/// <summary>
		/// Scales a mark by the specified parameters.
		/// </summary>
		/// <param name="scaleX">
		/// A coefficient of scaling an image horizontally.
		/// </param>
		/// <param name="scaleY">
		/// A coefficient of scaling an mark vertically.
		/// </param>
		public virtual void Scale(double scaleX, double scaleY) { }
		#endregion

		#region Selection Support
        /// <summary>
        /// Gets a collection of points being controls points of the selection object.
        /// </summary>
        public override ReadOnlyCollection<ImGearPoint> SelectionPoints
        {
            get
            {
                // The base returns null after the View check. DrawSelection enumerates this value
                // for PointList selections, so it must be non-null for any mark whose
                // SelectionType is PointList.
                CheckAccess(ImGearARTAccessRights.View);
                return null;
            }
        } 

        #endregion

        #region Rendering Support

        /// <summary>
        /// Returns the bounds of the mark taking into account such factors as line thickness.
        /// </summary>
        /// <param name="pageDisplay">The page display object drawing on which will be used to obtain the calculated
        /// bounds. The rendering bounds for the same mark may be different in different display parameters
        /// (display resolution, zoom, rotation).</param>
        /// <returns>A <see cref="ImGearRectangle"/> structure defining the bounds of the mark.</returns>
        public virtual ImGearRectangle GetRenderBounds(IImGearPageDisplay pageDisplay)
        {
            // Ignores pageDisplay and returns the plain Bounds, so line thickness and display
            // settings count only where a derived mark overrides this.
            return Bounds;
        }

        #endregion

        #region Factory Methods
        /// <summary>
        /// One overload per XML record class. Overload resolution uses the static type of the
        /// argument, so a record held only as a base type does not reach these.
        /// </summary>
        internal static ImGearARTMark FromXml(ImGearARTRectangleXML p_xml)
        {
            return new ImGearARTRectangle(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTEllipseXML p_xml)
        {
            return new ImGearARTEllipse(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTLineXML p_xml)
        {
            return new ImGearARTLine(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTPolylineXML p_xml)
        {
            return new ImGearARTPolyline(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTPolygonXML p_xml)
        {
            return new ImGearARTPolygon(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTTextXML p_xml)
        {
            return new ImGearARTText(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTRichTextXML p_xml)
        {
            return new ImGearARTRichText(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTImageXML p_xml)
        {
            return new ImGearARTImage(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTAudioXML p_xml)
        {
            return new ImGearARTAudio(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTButtonXML p_xml)
        {
            return new ImGearARTButton(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTEncryptionXML p_xml)
        {
            return new ImGearARTEncryption(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTHotSpotXML p_xml)
        {
            return new ImGearARTHotSpot(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTRulerXML p_xml)
        {
            return new ImGearARTRuler(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTPolyRulerXML p_xml)
        {
            return new ImGearARTPolyRuler(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTProtractorXML p_xml)
        {
            return new ImGearARTProtractor(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTPointXML p_xml)
        {
            return new ImGearARTPoint(p_xml);
        }

        internal static ImGearARTMark FromXml(ImGearARTCurveXML p_xml)
        {
            return new ImGearARTCurve(p_xml);
        }

        /// <summary>
        /// Reads the string pairs from the wrapped p_xml.Mark, looks up the registered class for
        /// p_xml.UserType through ImGearARTCustomController, and creates it with a constructor
        /// taking that dictionary. An unknown UserType yields null; a class without a public
        /// constructor of that shape makes Activator.CreateInstance throw MissingMethodException.
        /// </summary>
        internal static ImGearARTMark FromXml(ImGearARTCustomMarkXML p_xml)
        {
            Dictionary<string, string> userDataAttributes = ReadUserDataAttributes(p_xml.Mark);

            System.Type markType = ImGearARTCustomController.GetCustomMark(p_xml.UserType);
            if (markType != null)
                return (ImGearARTMark)System.Activator.CreateInstance(markType, new object[] { userDataAttributes });

            return null;
        }

        internal static ImGearARTMark FromXml(ImGearARTPopupTextXML p_xml)
        {
            return new ImGearARTPopupText(p_xml);
        }

        /// <summary>
        /// This base version writes only the MarkType integer; overrides can add their own fields.
        /// </summary>
        internal virtual void WriteToXml(ImGearARTMarkInfo p_markXml)
        {
            p_markXml.MarkType = (int)Type;
        }

        /// <summary>
        /// Creates a record, sets MarkType, then calls the virtual overload, which sets MarkType
        /// again and lets derived classes fill the rest. FromLegacyMark(type, legacyMark) builds
        /// its replacement marks from this record.
        /// </summary>
        internal virtual ImGearARTMarkInfo WriteToXml()
        {
            ImGearARTMarkInfo xml = new ImGearARTMarkInfo();
            xml.MarkType = (int)Type;
            WriteToXml(xml);
            return xml;
        }

        #endregion

        #region Misc Support
        /// <summary>
        /// Maps related mark types to one data service value. For example, HIGHLIGHTER and
        /// REDACTION both give RectangleMarkDataService, and ARROW gives LineMarkDataService. A
        /// type without a case keeps the initial Unknown.
        /// </summary>
        internal DataServicesClass getDataServicesClass()
        {
            DataServicesClass result = DataServicesClass.Unknown;

            switch (Type)
            {
                case ImGearARTMarkType.LINE:
                case ImGearARTMarkType.ARROW:
                    result = DataServicesClass.LineMarkDataService;
                    break;
                case ImGearARTMarkType.FREEHAND_LINE:
                case ImGearARTMarkType.POLYLINE:
                    result = DataServicesClass.PolylineMarkDataService;
                    break;
                case ImGearARTMarkType.HOLLOW_RECTANGLE:
                case ImGearARTMarkType.FILLED_RECTANGLE:
                case ImGearARTMarkType.REDACTION:
                case ImGearARTMarkType.HIGHLIGHTER:
                case ImGearARTMarkType.RECTANGLE:
                    result = DataServicesClass.RectangleMarkDataService;
                    break;
                case ImGearARTMarkType.FILLED_ELLIPSE:
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                case ImGearARTMarkType.ELLIPSE:
                    result = DataServicesClass.EllipseMarkDataService;
                    break;
                case ImGearARTMarkType.FILLED_POLYGON:
                case ImGearARTMarkType.HOLLOW_POLYGON:
                case ImGearARTMarkType.POLYGON:
                    result = DataServicesClass.PolygonMarkDataService;
                    break;
                case ImGearARTMarkType.TYPED_TEXT:
                case ImGearARTMarkType.TEXT_FROM_FILE:
                case ImGearARTMarkType.TEXT_STAMP:
                case ImGearARTMarkType.ATTACH_A_NOTE:
                case ImGearARTMarkType.PIN_UP_TEXT:
                case ImGearARTMarkType.CALLOUT:
                case ImGearARTMarkType.TEXT:
                    result = DataServicesClass.TextMarkDataService;
                    break;
                case ImGearARTMarkType.RICH_TEXT:
                    result = DataServicesClass.RichTextMarkDataService;
                    break;
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                case ImGearARTMarkType.IMAGE_REFERENCE:
                case ImGearARTMarkType.IMAGE:
                    result = DataServicesClass.ImageMarkDataService;
                    break;
                case ImGearARTMarkType.AUDIO:
                    result = DataServicesClass.AudioMarkDataService;
                    break;
                case ImGearARTMarkType.BUTTON:
                    result = DataServicesClass.ButtonMarkDataService;
                    break;
                case ImGearARTMarkType.ENCRYPTION:
                    result = DataServicesClass.EncryptionMarkDataService;
                    break;
                case ImGearARTMarkType.HOTSPOT:
                    result = DataServicesClass.HotspotMarkDataService;
                    break;
                case ImGearARTMarkType.PROTRACTOR:
                    result = DataServicesClass.ProtractorMarkDataService;
                    break;
                case ImGearARTMarkType.RULER:
                    result = DataServicesClass.RulerMarkDataService;
                    break;
                case ImGearARTMarkType.POLYRULER:
                    result = DataServicesClass.PolyRulerMarkDataService;
                    break;
                case ImGearARTMarkType.POINT:
                    result = DataServicesClass.PointMarkDataService;
                    break;
                case ImGearARTMarkType.CURVE:
                    result = DataServicesClass.CurveMarkDataService;
                    break;
                case ImGearARTMarkType.CUSTOM:
                    result = DataServicesClass.StandardCustomMarkDataService;
                    break;
                case ImGearARTMarkType.POPUPTEXT:
                    result = DataServicesClass.PopupTextMarkDataService;
                    break;
            }

            return result;
        }
		#endregion

        #region Mark Statistic

        /// <summary>
        /// Built on first read of Statistics and reused afterwards; if internal code sets it back
        /// to null, the next read builds a new one.
        /// </summary>
        internal ImGearARTMarkStatistics m_Statistics;

        /// <summary>
        /// Retrieves mark statistics.
        /// </summary>
        public virtual ImGearARTMarkStatistics Statistics
        {
            get
            {
                CheckAccess(ImGearARTAccessRights.View);
                // After the View check, the first read creates one ImGearARTMarkStatistics for
                // this mark, and later reads return that same object.
                if (m_Statistics == null)
                {
                    m_Statistics = new ImGearARTMarkStatistics(this);
                }
                return m_Statistics;
            }
		}

        #endregion 

		#region Hit Test methods

        /// <summary>
        /// Gets the bounds used to perform a hit test on the mark.
        /// </summary>
        public virtual ImGearRectangle HitTestBounds
        {
            get
            {
                // The base hit-test area equals Bounds after a View check. The pixel HitTest reads
                // this property, so an override changes the area that test renders and checks.
                CheckAccess(ImGearARTAccessRights.View);
                return Bounds;
            }
        }

        /// <summary>
        /// Performs a hit test on the mark.
        /// </summary>
        /// <param name="position">A position under test.</param>
        /// <param name="renderState">The rendering state of the mark.</param>
        /// <param name="surface">The drawing surface used to map the position to image coordinates.</param>
        /// <param name="includeSelectionPoints">A value specifying whether the results should include
        /// the mark's selection points.</param>
        /// <returns>A <see cref="ImGearARTMarkHitTest"/> value which represents the result of hit-testing.</returns>
        internal virtual ImGearARTMarkHitTest HitTest(ImGearDoublePoint position, A.K renderState,
                                                      A.G surface, bool includeSelectionPoints)
        {
            // The value returned by surface.L is cut to integers by the int casts, which truncate
            // toward zero: 10.9 becomes 10 and -0.5 becomes 0.
            IImGearDoublePoint imagePoint = surface.L(position);

            ImGearPoint po = new ImGearPoint((int)imagePoint.X, (int)imagePoint.Y);
            // A point inside Bounds counts as on the mark. Outside it, only a selected mark with
            // includeSelectionPoints set gets a second check through the page's mark renderer;
            // every other case is OUTSIDE.
            if (this.Bounds.Contains(po))
                return ImGearARTMarkHitTest.ONMARK;
            else if (includeSelectionPoints == true)
            {
                if (renderState.IsMarkSelected)
                {
                    // Only an ONMARK answer from the renderer is passed on; any other value falls
                    // through to OUTSIDE.
                    if (ImGearARTPage.MarkRenderer.HitTest(this, position, renderState, surface, includeSelectionPoints) == ImGearARTMarkHitTest.ONMARK)
                        return ImGearARTMarkHitTest.ONMARK;
                }
            }

            return ImGearARTMarkHitTest.OUTSIDE;
        }

        /// <summary>
        /// Performs a hit test on the mark taking into account such factors as line thickness.
        /// </summary>
        /// <param name="position">A position under test.</param>
        /// <param name="renderingArgs">The rendering arguments defining the rendering process parameters.</param>
        /// <param name="includeSelectionPoints">A value specifying whether the results should include
        /// the mark's selection points.</param>
        /// <returns>A <see cref="ImGearARTMarkHitTest"/> value which represents the result of hit-testing.</returns>
        internal virtual ImGearARTMarkHitTest HitTest(ImGearPoint position, A.MB renderingArgs,
                                                      bool includeSelectionPoints)
        {
            // Pixel test: a bounds check in image coordinates comes first, then the mark is drawn
            // in White mode onto a black 24-bit bitmap covering its on-screen bounds, and the
            // pixel under position decides.
            ImGearPoint imagePoint = renderingArgs.Context.ViewToImage(position);
            ImGearRectangle bounds = HitTestBounds;

            // add the border to catch the selection points
            bounds.Right += 3;
            bounds.Bottom += 3;

            // Example: HitTestBounds with Left 10, Top 10, Right 50 and Bottom 40 becomes Right 53
            // and Bottom 43, so the image point (52, 41) passes here and goes on to the pixel
            // check.
            if (bounds.Contains(imagePoint))
            {
                // Converts the widened bounds to view pixels; the bitmap below has this size, so
                // higher zoom means a larger bitmap.
                Rectangle viewBounds = renderingArgs.Context.ImageToView(bounds);

                // A negative view coordinate is moved to 0 while width and height stay the same,
                // so the bitmap origin never lies left of or above the view.
                if (viewBounds.Left < 0) viewBounds.X = 0;
                if (viewBounds.Top < 0) viewBounds.Y = 0;

                // With a destination control, a rectangle reaching past its client area takes that
                // area's width or height, which caps the bitmap size; without a control, no cap
                // applies.
                if (renderingArgs.DestinationControl != null)
                {
                    if (viewBounds.Right > renderingArgs.DestinationControl.ClientRectangle.Right)
                        viewBounds.Width = renderingArgs.DestinationControl.ClientRectangle.Width;
                    if (viewBounds.Bottom > renderingArgs.DestinationControl.ClientRectangle.Bottom)
                        viewBounds.Height = renderingArgs.DestinationControl.ClientRectangle.Height;
                }

                int width = viewBounds.Width;
                int height = viewBounds.Height;

                // A black 24-bit canvas. The test below reads only the red channel and compares it
                // with black's.
                using (Bitmap bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb))
                using (Graphics g = System.Drawing.Graphics.FromImage(bmp))
                {
                g.Clear(System.Drawing.Color.Black);

                // Converts the view position into bitmap coordinates. Example: position (120, 80)
                // with viewBounds at (100, 60) tests bitmap pixel (20, 20).
                Point testPoint = new Point(position.X, position.Y);

                testPoint.X = testPoint.X - viewBounds.Left;
                testPoint.Y = testPoint.Y - viewBounds.Top;

                ImGearPoint newOffset = new ImGearPoint();
                // The original offset is saved so it can be restored after drawing.
                IImGearPoint origOffset = renderingArgs.Context.Offset;

                newOffset.X = viewBounds.Left;
                newOffset.Y = viewBounds.Top;

                // Moving the context offset to the top-left of viewBounds makes Draw and
                // DrawSelection place the mark relative to the bitmap's origin rather than the
                // view's.
                renderingArgs.Context.Offset = newOffset;

                A.MB.ColorModes origMode = renderingArgs.Mode;
                // In White mode DrawSelection uses a solid white frame instead of the
                // checkerboard; the previous mode is saved for restoring.
                renderingArgs.Mode = A.MB.ColorModes.White;

                this.Draw(renderingArgs, g);

                // Selection marks are drawn only when requested, so they count as hits only then.
                if(includeSelectionPoints == true)
                    this.DrawSelection(renderingArgs, g);

                // Mode and offset are put back before the pixel read, so later rendering with the
                // same renderingArgs is unaffected.
                renderingArgs.Mode = origMode;
                renderingArgs.Context.Offset = origOffset;

                // A point outside the bitmap, which the clamping above can produce, is OUTSIDE
                // without a pixel read, since GetPixel throws for coordinates out of range.
                if ((testPoint.X >= 0) && (testPoint.X < width) && (testPoint.Y >= 0) && (testPoint.Y < height))
                {
                    Color c = bmp.GetPixel(testPoint.X, testPoint.Y);
                    // Color.Black.R is 0, so any drawn pixel whose red channel is above zero is a
                    // hit.
                    if (c.R != Color.Black.R)
                        return ImGearARTMarkHitTest.ONMARK;
                }
                }
            }

            return ImGearARTMarkHitTest.OUTSIDE;
        }

		#endregion Hit Test methods

        #region Rendering

        /// <summary>
        /// Draws the mark.
        /// </summary>
        /// <param name="renderingArgs">The rendering arguments defining the rendering process parameters.</param>
        internal void Draw(A.MB renderingArgs)
        {
            // Takes the Graphics returned by renderingArgs.Host.Z() and forwards it to the
            // abstract Draw.
            Graphics g = renderingArgs.Host.Z();
            Draw(renderingArgs, g);
        }

        /// <summary>
        /// Empty in the base, so for a mark without an override, drawing through a renderer
        /// produces nothing.
        /// </summary>
        internal virtual void Draw(A.IMarkRenderer renderer, A.K renderState, A.G surface)
        {
        }

        internal virtual void Draw(A.K renderState, A.G surface)
        {
            // Forwards to the overload above with the page-wide ImGearARTPage.MarkRenderer.
            Draw(ImGearARTPage.MarkRenderer, renderState, surface);
        }

        internal virtual void DrawSelection(A.K renderState, A.G surface, double scale, bool active)
        {
            A.IMarkRenderer renderer = ImGearARTPage.MarkRenderer;
            // With no page-wide renderer the call does nothing; otherwise the renderer draws this
            // mark's selection.
            if (renderer != null)
            {
                renderer.DrawSelection(this, renderState, surface, scale, active);
            }
        }

        /// <summary>
        /// Draws the mark selection points.
        /// </summary>
        /// <param name="renderingArgs">The rendering arguments defining the rendering process parameters.</param>
        internal virtual void DrawSelection(A.MB renderingArgs)
        {
            // Like Draw(renderingArgs): takes the Graphics from renderingArgs.Host.Z() and
            // forwards it.
            Graphics g = renderingArgs.Host.Z();
            DrawSelection(renderingArgs, g);
        }

        /// <summary>
        /// Draws either a frame around Bounds or a square per selection point, both in view
        /// coordinates; any other SelectionType value draws nothing. When ComputedRegion is not -1
        /// and a DestinationRectangle exists, drawing is clipped to that rectangle and the previous
        /// clip is restored afterwards.
        /// </summary>
        internal virtual void DrawSelection(A.MB renderingArgs, Graphics g)
        {
            switch (SelectionType)
            {
                case ImGearARTSelectionType.Rectangle:
                    {
                        ImGearRectangle rect = Bounds;
                        Rectangle renderRect = renderingArgs.Context.ImageToView(rect);

                        Brush marker = null;
                        // White mode draws a solid white frame, which the pixel HitTest detects
                        // against its black background; otherwise a small checkerboard alternates
                        // the border and fill colors.
                        if (renderingArgs.Mode == A.MB.ColorModes.White)
                            marker = new SolidBrush(System.Drawing.Color.White);
                        else
                            marker = new System.Drawing.Drawing2D.HatchBrush(System.Drawing.Drawing2D.HatchStyle.SmallCheckerBoard, m_SelectionBorderColor, m_SelectionFillColor);

                        // The pen is SelectionFrameWidth, 4 pixels, wide and centred on the edges
                        // of renderRect.
                        Pen pen = new Pen(marker, SelectionFrameWidth);

                        if (renderingArgs.ComputedRegion != -1)
                        {
                            if (renderingArgs.DestinationRectangle != null)
                            {
                                Region origRgn = g.Clip;
                                // The clip becomes renderRect intersected with the destination
                                // rectangle.
                                Region newRgn = new Region(renderRect);
                                newRgn.Intersect(new Rectangle(renderingArgs.DestinationRectangle.Left, renderingArgs.DestinationRectangle.Top, renderingArgs.DestinationRectangle.Width, renderingArgs.DestinationRectangle.Height));
                                g.Clip = newRgn;

                                g.DrawRectangle(pen, renderRect);
                                g.Clip = origRgn;
                                // Returns right after drawing, so the unclipped DrawRectangle
                                // below runs only when this branch is not taken.
                                return;
                            }
                        }
                        g.DrawRectangle(pen, renderRect);
                    }
                    break;
                case ImGearARTSelectionType.PointList:
                    {
                        // Each point becomes a SelectionPointSize square centred on it. Example: a
                        // point mapped to view (50, 30) with size 4 gives a 4 by 4 square at (48,
                        // 28).
                        ReadOnlyCollection<ImGearPoint> selectionPoints = SelectionPoints;

                        Brush whiteBrush = new SolidBrush(m_SelectionFillColor);
                        Pen borderPen = new Pen(m_SelectionBorderColor, 1f);

                        foreach (ImGearPoint p in selectionPoints)
                        {
                            // Selection points are converted one at a time from image to view
                            // coordinates through the context.
                            Point rp = renderingArgs.Context.ImageToView(p);

                            // In the clipped case each square gets its own clip, the square
                            // intersected with the destination rectangle; the old clip is then
                            // restored and the loop continues without the unclipped drawing below.
                            if (renderingArgs.ComputedRegion != -1)
                            {
                                if (renderingArgs.DestinationRectangle != null)
                                {
                                    Region origRgn = g.Clip;
                                    Rectangle restoreArea = new Rectangle(rp.X - SelectionPointSize / 2,
                                                                 rp.Y - SelectionPointSize / 2,
                                                                 SelectionPointSize,
                                                                 SelectionPointSize);
                                    Region newRgn = new Region(restoreArea);

                                    newRgn.Intersect(new Rectangle(renderingArgs.DestinationRectangle.Left, renderingArgs.DestinationRectangle.Top, renderingArgs.DestinationRectangle.Width, renderingArgs.DestinationRectangle.Height));

                                    g.Clip = newRgn;
                                    g.FillRectangle(whiteBrush, restoreArea);
                                    g.DrawRectangle(borderPen, restoreArea);
                                    g.Clip = origRgn;

                                    continue;
                                }
                            }

                            // Fill first, then outline, so the border color stays visible on top
                            // of the fill.
                            g.FillRectangle(whiteBrush, rp.X - SelectionPointSize / 2, rp.Y - SelectionPointSize / 2, SelectionPointSize, SelectionPointSize);
                            g.DrawRectangle(borderPen, rp.X - SelectionPointSize / 2,
                                             rp.Y - SelectionPointSize / 2,
                                             SelectionPointSize,
                                             SelectionPointSize);
                        }
                    }

                    break;
            }
        }

		#endregion

        #region Legacy Support
        /// <summary>
        /// Rebuilds legacyMark as the class for type: writes it to an ImGearARTMarkInfo record,
        /// overwrites MarkType with type, and passes the record to the target class's constructor.
        /// The target comes from the argument, not from legacyMark.Type. For the types grouped at
        /// the end, and any type without a case, legacyMark itself is returned.
        /// </summary>
        internal static ImGearARTMark FromLegacyMark(ImGearARTMarkType type, ImGearARTMark legacyMark)
        {
            switch (type)
            {
                case ImGearARTMarkType.ARROW:
                    {
                        // Only the ARROW case runs VersionInitialize with the requested type on
                        // the source mark before writing it out.
                        legacyMark.VersionInitialize(type);

                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        // WriteToXml stored legacyMark.Type; this replaces it with the requested
                        // type.
                        xml.MarkType = (int)type;

                        return new ImGearARTArrow(xml);
                    }
                case ImGearARTMarkType.ATTACH_A_NOTE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTNote(xml);
                    }
                case ImGearARTMarkType.FILLED_ELLIPSE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTFilledEllipse(xml);
                    }
                case ImGearARTMarkType.FILLED_POLYGON:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTFilledPolygon(xml);
                    }
                case ImGearARTMarkType.FILLED_RECTANGLE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTFilledRectangle(xml);
                    }
                case ImGearARTMarkType.FREEHAND_LINE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTFreeLine(xml);
                    }
                case ImGearARTMarkType.HIGHLIGHTER:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTHighlighter(xml);
                    }
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTHollowEllipse(xml);
                    }
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTHollowPolygon(xml);
                    }
                case ImGearARTMarkType.HOLLOW_RECTANGLE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTHollowRectangle(xml);
                    }
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTImageEmb(xml);
                    }
                case ImGearARTMarkType.IMAGE_REFERENCE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTImageRef(xml);
                    }
                case ImGearARTMarkType.PIN_UP_TEXT:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTPinUpText(xml);
                    }
                case ImGearARTMarkType.REDACTION:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTRedaction(xml);
                    }
                case ImGearARTMarkType.TEXT_FROM_FILE:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTTextFromFile(xml);
                    }
                case ImGearARTMarkType.TEXT_STAMP:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTTextStamp(xml);
                    }
                case ImGearARTMarkType.TYPED_TEXT:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTTypedText(xml);
                    }
                case ImGearARTMarkType.CALLOUT:
                    {
                        ImGearARTMarkInfo xml;
                        xml = legacyMark.WriteToXml();
                        xml.MarkType = (int)type;
                        return new ImGearARTTextCallout(xml);
                    }
                // These types, like every type without a case above, are returned as the same
                // instance.
                case ImGearARTMarkType.LINE:
                case ImGearARTMarkType.POLYLINE:
                case ImGearARTMarkType.AUDIO:
                case ImGearARTMarkType.HOTSPOT:
                case ImGearARTMarkType.ENCRYPTION:
                case ImGearARTMarkType.RULER:
                case ImGearARTMarkType.PROTRACTOR:
                case ImGearARTMarkType.BUTTON:
                default:
                    return legacyMark;
            }
        }

		/// <summary>
        /// Determines whether the mark can be properly deserialized by the old versions of ImageGear for .NET, 
        /// i.e. it is serialized on the class field values.
        /// </summary>
        /// <param name="mark">The mark to be verified.</param>
        /// <returns><b>true</b> if the mark can be properly deserialized by the old versions of ImageGear for .NET, 
        /// <b>false</b> otherwise.</returns>
        internal static bool SerializedByFieldValues(ImGearARTMark mark)
        {
            // If FromLegacyMark returns a different object, the answer is true; if it returns the
            // mark itself, only the types listed below give true. Example: a RECTANGLE mark that
            // comes back as itself gives false, while a LINE mark gives true.
            bool result = true;

            // Uses the one-argument FromLegacyMark, which reads ConvertedMark for the listed
            // legacy types and returns the mark itself for all others.
            ImGearARTMark newMark = FromLegacyMark(mark);
            if (mark == newMark)
            {
                switch (mark.Type)
                {
                    case ImGearARTMarkType.LINE:
                    case ImGearARTMarkType.POLYLINE:
                    case ImGearARTMarkType.AUDIO:
                    case ImGearARTMarkType.HOTSPOT:
                    case ImGearARTMarkType.ENCRYPTION:
                    case ImGearARTMarkType.RULER:
                    case ImGearARTMarkType.PROTRACTOR:
                    case ImGearARTMarkType.BUTTON:
                    case ImGearARTMarkType.RICH_TEXT:
                    case ImGearARTMarkType.POINT:
                    case ImGearARTMarkType.CURVE:
                        result = true;
                        break;
                    default:
                        result = false;
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the mark of the current version which corresponds to the specified legacy mark.
        /// </summary>
        /// <param name="legacyMark">The legacy mark to be converted.</param>
        /// <returns>The converted mark, or <paramref name="legacyMark"/> itself if no conversion is needed.</returns>
        public static ImGearARTMark FromLegacyMark(ImGearARTMark legacyMark)
        {
            // Casts by the reported Type, so the runtime class must match it; a mark reporting
            // ARROW that is not an ImGearARTArrow throws InvalidCastException. Listed types return
            // their ConvertedMark, and all others return the argument.
            switch (legacyMark.Type)
            {
                case ImGearARTMarkType.ARROW:
                    return ((ImGearARTArrow)legacyMark).ConvertedMark;
                case ImGearARTMarkType.ATTACH_A_NOTE:
                    return ((ImGearARTNote)legacyMark).ConvertedMark;
                case ImGearARTMarkType.FILLED_ELLIPSE:
                    return ((ImGearARTFilledEllipse)legacyMark).ConvertedMark;
                case ImGearARTMarkType.FILLED_POLYGON:
                    return ((ImGearARTFilledPolygon)legacyMark).ConvertedMark;
                case ImGearARTMarkType.FILLED_RECTANGLE:
                    return ((ImGearARTFilledRectangle)legacyMark).ConvertedMark;
                case ImGearARTMarkType.FREEHAND_LINE:
                    return ((ImGearARTFreeLine)legacyMark).ConvertedMark;
                case ImGearARTMarkType.HIGHLIGHTER:
                    return ((ImGearARTHighlighter)legacyMark).ConvertedMark;
                case ImGearARTMarkType.HOLLOW_ELLIPSE:
                    return ((ImGearARTHollowEllipse)legacyMark).ConvertedMark;
                case ImGearARTMarkType.HOLLOW_POLYGON:
                    return ((ImGearARTHollowPolygon)legacyMark).ConvertedMark;
                case ImGearARTMarkType.HOLLOW_RECTANGLE:
                    return ((ImGearARTHollowRectangle)legacyMark).ConvertedMark;
                case ImGearARTMarkType.IMAGE_EMBEDDED:
                    return ((ImGearARTImageEmb)legacyMark).ConvertedMark;
                case ImGearARTMarkType.IMAGE_REFERENCE:
                    return ((ImGearARTImageRef)legacyMark).ConvertedMark;
                case ImGearARTMarkType.PIN_UP_TEXT:
                    return ((ImGearARTPinUpText)legacyMark).ConvertedMark;
                case ImGearARTMarkType.REDACTION:
                    return ((ImGearARTRedaction)legacyMark).ConvertedMark;
                case ImGearARTMarkType.TEXT_FROM_FILE:
                    return ((ImGearARTTextFromFile)legacyMark).ConvertedMark;
                case ImGearARTMarkType.TEXT_STAMP:
                    return ((ImGearARTTextStamp)legacyMark).ConvertedMark;
                case ImGearARTMarkType.TYPED_TEXT:
                    return ((ImGearARTTypedText)legacyMark).ConvertedMark;
                case ImGearARTMarkType.CALLOUT:
                    return ((ImGearARTTextCallout)legacyMark).ConvertedMark;
                default:
                    return legacyMark;
            }
        }

        #endregion 

        #region ICloneable Support
        /// <summary>
        /// Creates a copy of the mark.
        /// </summary>
        /// <returns>A new mark which is a copy of this mark.</returns>
        public virtual object Clone()
        {
            // Copies by a round trip through ImGearARTMarkSerializer in memory, then passes the
            // copy through FromLegacyMark with this mark's Type. UserData is assigned by
            // reference, so the original and the copy share one user data object, while
            // SecureObjectData is cloned.
            CheckAccess(ImGearARTAccessRights.View);

            MemoryStream stream = new MemoryStream();
            new ImGearARTMarkSerializer().Serialize(this, stream);
            // Rewinds the stream so Deserialize starts at the first byte written.
            stream.Seek(0, SeekOrigin.Begin);

            ImGearARTMark copy = new ImGearARTMarkSerializer().Deserialize(stream);
            ImGearARTMark result = FromLegacyMark(Type, copy);
            // A null result is returned as it is, with no user data or secure data copied.
            if (result != null)
            {
                // Goes through the copy's UserData setter, which checks Edit rights against the
                // copy's controller and raises the copy's change events when the value differs.
                result.UserData = UserData;
                if (SecureObjectData != null)
                {
                    // The as cast yields null if Clone returns another type, and the copy is then
                    // left without secure data.
                    result.SecureObjectData = SecureObjectData.Clone() as ImGearARTSecureObjectData;
                }
            }

            return result;
        }
        #endregion

		#region AccessController, SecureObjectData
		/// <SecurityMembers>
        /// Represents an object which is responsible for controlling an application's ability to perform
        /// certain operations with the mark.
        /// </SecurityMembers>
        public ImGearARTAccessController AccessController
        {
            // Set only internally; while it is null, CheckAccess allows every operation.
            get { return m_AccessController; }
            internal set { m_AccessController = value; }
        }

		/// <SecurityMembers>
		/// A ImGearARTSecureObjectData instance allowing to protect the mark by encryption and decryption
		/// with a password.
		/// </SecurityMembers>
		public ImGearARTSecureObjectData SecureObjectData
		{
			get { return m_SecureObjectData; }
			// A public setter with no access check and no change notification.
			set { m_SecureObjectData = value; }
		}

		/// <SecurityMembers>
		/// Performs checking access rights with current access controller.
        /// </SecurityMembers>
		internal void CheckAccess(ImGearARTAccessRights accessToCheck)
		{
			// No controller means no restriction. With one, a refused right throws
			// ImGearARTAccessDeniedException carrying the requested right and this mark.
			if (m_AccessController != null)
			{
				if (!m_AccessController.IsAccessAllowed(accessToCheck, this))
				{
					throw new ImGearARTAccessDeniedException(accessToCheck, null, this);
				}
			}
		}
		#endregion

		#region Core methods

		#region Rotation Support

        /// <summary>
        /// Turns an integer point about center by a quarter, half or three-quarter turn using exact
        /// integer formulas; any other angle returns the point unchanged. Example with center (10,
        /// 10) and point (15, 10): VALUE_90 gives (10, 15), VALUE_180 gives (5, 10), and VALUE_270
        /// gives (10, 5).
        /// </summary>
        internal static ImGearPoint RotatePointCounterClockwise(ImGearPoint center, ImGearPoint point, ImGearRotationValues angle)
		{
			ImGearPoint p;
		
			switch (angle)
			{
				case ImGearRotationValues.VALUE_90: 
					p = new ImGearPoint(center.X + center.Y - point.Y,
											    center.Y + point.X - center.X);
					break;
				case ImGearRotationValues.VALUE_180:
					p = new ImGearPoint (2 * center.X - point.X,
											    2 * center.Y - point.Y);
					break;
				case ImGearRotationValues.VALUE_270:
					p = new ImGearPoint (center.X + point.Y - center.Y,
											    center.Y + center.X - point.X);
					break;
				default://RIGHT0
					p = point;
					break;
			}
		
			return p;
		}

		/// <summary>
		/// Rotates a given rectangle 90, 180 or 270 degrees around the specified point.
		/// </summary>
		/// <param name="center">
		/// The center point of the mark. 
		/// </param>
		/// <param name="rectangle">
		/// The rectangle which will be rotated.
		/// </param>
		/// <param name="angle">
		///  A <see cref="ImGearRotationValues"/>  enumeration value specifying the angle
		///  of rotation. 
		/// </param>
		internal static ImGearRectangle RotateRectangleCounterClockwise(ImGearPoint center, ImGearRectangle rectangle, ImGearRotationValues angle)
		{
			// Gives the same result as turning the corners with RotatePointCounterClockwise and
			// rebuilding the rectangle from them; quarter turns swap width and height. Example
			// with center (0, 0), Left 10, Top 20, Right 40, Bottom 60: VALUE_90 gives Left -60,
			// Top 10, width 40, height 30, and VALUE_270 gives Left 20, Top -40.
			ImGearRectangle rect;

			switch (angle)
			{
				case ImGearRotationValues.VALUE_90: 
					rect = new ImGearRectangle(center.X + center.Y - rectangle.Bottom,
												center.Y - center.X + rectangle.Left,
												rectangle.Height,
												rectangle.Width);
					break;
				case ImGearRotationValues.VALUE_180:
					rect = new ImGearRectangle (2 * center.X - rectangle.Right,
												2 * center.Y - rectangle.Bottom, 
												rectangle.Width, 
												rectangle.Height);
					break;
				case ImGearRotationValues.VALUE_270:
					rect = new ImGearRectangle (center.X - center.Y + rectangle.Top,
												center.X + center.Y - rectangle.Right,
												rectangle.Height, 
												rectangle.Width);
					break;
				default://RIGHT0
					rect = rectangle;
					break;
			}

			return rect;
		}
		#endregion Rotation Support

		#region Flipping Support
		/// <summary>
		/// Any mode other than HORIZONTAL mirrors across center.Y; HORIZONTAL mirrors across
		/// center.X. Example with center (50, 50) and point (20, 30): HORIZONTAL gives (80, 30),
		/// and any other mode gives (20, 70).
		/// </summary>
		internal static ImGearPoint FlipPoint(ImGearPoint center, ImGearPoint point, ImGearFlipModes flipMode)
		{
			if (flipMode != ImGearFlipModes.HORIZONTAL)
				return new ImGearPoint(point.X, 2 * center.Y - point.Y);

			return new ImGearPoint(2 * center.X - point.X, point.Y);
		}

		/// <summary>
		/// The mirrored far edge becomes the new start, and the size is kept: horizontally Left is
		/// 2 * center.X - Right, otherwise Top is 2 * center.Y - Bottom. Example: Left 10, Right
		/// 30, width 20 about center X 50 gives Left 70, width 20.
		/// </summary>
		internal static ImGearRectangle FlipRectangle(ImGearPoint center, ImGearRectangle rectangle, ImGearFlipModes flipMode)
		{
			if (flipMode != ImGearFlipModes.HORIZONTAL)
				return new ImGearRectangle(rectangle.Left, 2 * center.Y - rectangle.Bottom, rectangle.Width, rectangle.Height);

			return new ImGearRectangle(2 * center.X - rectangle.Right, rectangle.Top, rectangle.Width, rectangle.Height);
		}
		#endregion Flipping Support

		#region Scaling Support
		/// <summary>
		/// Scales a given point by the specified parameters.
		/// </summary>
		/// <param name="point">
		/// The point which will be scalled.
		/// </param>
		/// <param name="scaleX">
		/// A coefficient of scaling an image horizontally.
		/// </param>
        /// <param name="scaleY">
        /// A coefficient of scaling an mark vertically.
        /// </param>
        internal static ImGearPoint ScalePoint(ImGearPoint point, double scaleX, double scaleY)
        {
            // Math.Round rounds halves to the even integer, so (3, 5) scaled by 1.5 gives 4.5 and
            // 7.5, rounded to (4, 8).
            return new ImGearPoint((int)Math.Round(point.X * scaleX),
						                                       (int)Math.Round(point.Y * scaleY));
                }

        internal static ImGearRectangle ScaleRectangle(ImGearRectangle rectangle, double scaleX, double scaleY)
        {
            // Position and size are scaled and rounded separately, so the right edge can differ by
            // one from a scaled Right. Example: Left 1 and Width 1 at scale 2.5 give Left 2 and
            // Width 2, a right edge at 4, while Right 2 scaled would be 5.
            return new ImGearRectangle((int)Math.Round(rectangle.Left * scaleX),
                                        (int)Math.Round(rectangle.Top * scaleY),
                                        (int)Math.Round(rectangle.Width * scaleX),
                                        (int)Math.Round(rectangle.Height * scaleY));
		}
		#endregion Scaling Support

		#region Lines

        internal static int EnlargeLine(float lineWidth, double scaleX, double scaleY)
        {
            // Scales by the larger factor and rounds up, so the result is never below the exact
            // product: width 3 with scales 1.2 and 0.5 gives 3.6, returned as 4.
            return (int)Math.Ceiling(lineWidth * Math.Max(scaleX, scaleY));
        }

        internal static float EnlargeLineExactValue(float lineWidth, double scaleX, double scaleY)
        {
            // The same product without rounding; that example gives 3.6.
            return (float)(lineWidth * Math.Max(scaleX, scaleY));
        }

        #endregion

        #region Old Core supplementary methods

        /// <summary>
        /// Applies the single quarter-turn step once for VALUE_90, twice for VALUE_180 and three
        /// times for VALUE_270; other values return current unchanged. Example: TOP_LEFT with
        /// VALUE_180 goes to RIGHT_TOP, then BOTTOM_RIGHT.
        /// </summary>
        internal static ImGearOrientationModes NextOrientationClockwise(ImGearOrientationModes current, ImGearRotationValues rotation)
            {

                switch (rotation)
                {
                    case ImGearRotationValues.VALUE_270:
                    current = NextOrientationClockwise(current);
                    current = NextOrientationClockwise(current);
                    current = NextOrientationClockwise(current); break;
                    case ImGearRotationValues.VALUE_180:
                    current = NextOrientationClockwise(current);
                    current = NextOrientationClockwise(current); break;
                    case ImGearRotationValues.VALUE_90:
                    current = NextOrientationClockwise(current); break;
                }

                return current;
            }

            /// <summary>
            /// HORIZONTAL mirrors the orientation; VERTICAL is a horizontal mirror followed by a
            /// half turn; other modes change nothing. Example: VERTICAL on TOP_LEFT gives TOP_RIGHT
            /// after the mirror, then RIGHT_BOTTOM and finally BOTTOM_LEFT.
            /// </summary>
            internal static ImGearOrientationModes NextOrientationClockwise(ImGearOrientationModes current, ImGearFlipModes flip)
            {
                switch (flip)
                {
                    case ImGearFlipModes.HORIZONTAL:
                        current = ImGearARTMark.FlipOrientationHorizontally(current); break;
                    case ImGearFlipModes.VERTICAL:
                        current = ImGearARTMark.FlipOrientationHorizontally(current);
                    current = ImGearARTMark.NextOrientationClockwise(current, ImGearRotationValues.VALUE_180); break;
                }

                return current;
            }


            /// <summary>
            /// One clockwise quarter-turn step over the orientation values; LEFT_BOTTOM has no case
            /// and, like any value without one, falls to the default TOP_LEFT.
            /// </summary>
            private static ImGearOrientationModes NextOrientationClockwise(ImGearOrientationModes current)
            {
                switch(current)
                {
                    case ImGearOrientationModes.TOP_LEFT: return ImGearOrientationModes.RIGHT_TOP;
                    case ImGearOrientationModes.TOP_RIGHT: return ImGearOrientationModes.RIGHT_BOTTOM;
                    case ImGearOrientationModes.BOTTOM_RIGHT: return ImGearOrientationModes.LEFT_BOTTOM;
                    case ImGearOrientationModes.BOTTOM_LEFT: return ImGearOrientationModes.LEFT_TOP;
                    case ImGearOrientationModes.LEFT_TOP: return ImGearOrientationModes.TOP_RIGHT;
                    case ImGearOrientationModes.RIGHT_TOP: return ImGearOrientationModes.BOTTOM_RIGHT;
                    case ImGearOrientationModes.RIGHT_BOTTOM: return ImGearOrientationModes.BOTTOM_LEFT;
                    default: return ImGearOrientationModes.TOP_LEFT;
                }
            }

            /// <summary>
            /// Left-right mirror of each orientation; LEFT_BOTTOM has no case and reaches the
            /// default RIGHT_BOTTOM, as does any value without a case.
            /// </summary>
            private static ImGearOrientationModes FlipOrientationHorizontally(ImGearOrientationModes current)
            {
                switch(current)
                {
                    case ImGearOrientationModes.TOP_LEFT: return ImGearOrientationModes.TOP_RIGHT;
                    case ImGearOrientationModes.TOP_RIGHT: return ImGearOrientationModes.TOP_LEFT;
                    case ImGearOrientationModes.BOTTOM_RIGHT: return ImGearOrientationModes.BOTTOM_LEFT;
                    case ImGearOrientationModes.BOTTOM_LEFT: return ImGearOrientationModes.BOTTOM_RIGHT;
                    case ImGearOrientationModes.LEFT_TOP: return ImGearOrientationModes.RIGHT_TOP;
                    case ImGearOrientationModes.RIGHT_TOP: return ImGearOrientationModes.LEFT_TOP;
                    case ImGearOrientationModes.RIGHT_BOTTOM: return ImGearOrientationModes.LEFT_BOTTOM;
                    default: return ImGearOrientationModes.RIGHT_BOTTOM;
                }
            }
        #endregion Old Core supplementary methods
        #endregion Core methods
    }
}
