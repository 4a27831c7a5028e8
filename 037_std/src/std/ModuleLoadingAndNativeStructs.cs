/*
 * Declares fixed-size opaque value types that stand in for native C++ objects, plus the exception
 * and unload machinery used while a C++ module loads. A few structs carry static helpers that hand
 * their raw memory to Module1 routines. The handle-style helpers also zero the stored value so a
 * second release does nothing. ModuleUninitializer creates itself when its type is first touched
 * and hooks DomainUnload and ProcessExit. Handlers passed to AddHandler run at unload under a lock
 * shared with registration. SegmentProperties holds per-segment line data and can reshape a space
 * segment so it fits against a neighbouring segment's parallelogram.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using EvroLia.DocumentObjects;
using EvroLia.Geometry;

namespace std
{
	/// <summary>
	/// Sixteen-byte opaque block; all copying and destruction go through Module1 on raw pointers,
	/// never through managed field access.
	/// </summary>
	[NativeCppClass]
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct exception_ptr
	{
		[SpecialName]
		public unsafe static void CopyFrom(global::std.exception_ptr* A_0, global::std.exception_ptr* A_1)
		{
			// Only the destination is null-checked: a null destination skips the copy entirely,
			// while the source is passed on unchecked.
			if (A_0 != null)
			{
				Module1.__ExceptionPtrCopy((void*)A_0, (void*)A_1);
			}
		}

		[SpecialName]
		public unsafe static void Destroy(global::std.exception_ptr* A_0)
		{
			// No null check here, so callers must pass a valid block that has not already been
			// destroyed.
			Module1.__ExceptionPtrDestroy((void*)A_0);
		}

		/// <summary>
		/// Only the first 8 bytes are named; StructLayout Size reserves all 16 bytes.
		/// </summary>
		private long data;
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// This type shares its simple name with System.Exception inside this namespace, which is why
	/// other types in the namespace spell out global::System.Exception.
	/// </summary>
	[global::System.Serializable]
	internal class Exception : global::System.Exception
	{
		/// <summary>
		/// Serialization constructor: restores the base exception state from the stream.
		/// </summary>
		protected Exception(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public Exception(string message, global::System.Exception innerException) : base(message, innerException)
		{
		}

		public Exception(string message) : base(message)
		{
		}
	}
}
namespace ModuleLoading
{
	[global::System.Serializable]
	internal class ModuleLoadException : global::System.Exception
	{
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		protected ModuleLoadException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public ModuleLoadException(string message, global::System.Exception innerException) : base(message, innerException)
		{
		}

		public ModuleLoadException(string message) : base(message)
		{
		}
	}
}
namespace ModuleLoading
{
	[global::System.Serializable]
	internal class ModuleLoadExceptionHandlerException : global::ModuleLoading.ModuleLoadException
	{
		/// <summary>
		/// Placeholders: {0} runtime type, {1} message, {2} primary (inner) exception, {3} nested
		/// exception.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		protected ModuleLoadExceptionHandlerException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// Reads back the entry that GetObjectData writes under the same key; renaming either
			// side would break round-tripping.
			this.NestedException = (global::System.Exception)info.GetValue("NestedException", typeof(global::System.Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, global::System.Exception innerException, global::System.Exception nestedException) : base(message, innerException)
		{
			this.NestedException = nestedException;
		}

		public global::System.Exception NestedException
		{
			get
			{
				return this.nestedException;
			}
			set
			{
				this.nestedException = value;
			}
		}

		/// <summary>
		/// Null message, inner or nested exception each print as an empty string, so the primary
		/// and nested sections always appear even when empty.
		/// </summary>
		public override string ToString()
		{
			return string.Format("\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n", new object[]
			{
				base.GetType(),
				(this.Message != null) ? this.Message : string.Empty,
				(this.InnerException != null) ? this.InnerException.ToString() : string.Empty,
				(this.NestedException != null) ? this.NestedException.ToString() : string.Empty
			});
		}

		[SecurityCritical]
		public override void GetObjectData(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Stored after the base data under the key the serialization constructor reads.
			info.AddValue("NestedException", this.NestedException, typeof(global::System.Exception));
		}

		private global::System.Exception nestedException;
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Stack of EventHandlers run at unload; a single instance exists, created by the static
	/// constructor and reachable via _ModuleUninitializer.
	/// </summary>
	internal class ModuleUninitializer : global::System.Collections.Stack
	{
		[SecuritySafeCritical]
		internal void AddHandler(global::System.EventHandler handler)
		{
			// Monitor.Enter with a ref flag lets the finally block release the lock only if it was
			// really acquired, even if entering is interrupted.
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(global::ModuleLoading.ModuleUninitializer.@lock, ref lockTaken);
				// Prepares the handler ahead of time so it can later run inside the constrained
				// region of SingletonDomainUnload.
				RuntimeHelpers.PrepareDelegate(handler);
				// Stack order means handlers run newest first: push A then B, and unload calls B,
				// then A.
				this.Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(global::ModuleLoading.ModuleUninitializer.@lock);
				}
			}
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// One delegate serves both events, so the same handler list runs for a domain unload
			// and for process exit.
			global::System.EventHandler value = new global::System.EventHandler(this.SingletonDomainUnload);
			global::System.AppDomain.CurrentDomain.DomainUnload += value;
			global::System.AppDomain.CurrentDomain.ProcessExit += value;
		}

		[global::System.Runtime.ConstrainedExecution.PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, global::System.EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(global::ModuleLoading.ModuleUninitializer.@lock, ref lockTaken);
				// Enumeration happens under the same lock as AddHandler, because pushing onto a
				// Stack while it is enumerated makes MoveNext throw InvalidOperationException.
				global::System.Collections.IEnumerator enumerator = this.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						((global::System.EventHandler)enumerator.Current).Invoke(source, arguments);
					}
				}
				finally
				{
					// The non-generic enumerator need not implement IDisposable, hence the type
					// test before disposing.
					global::System.IDisposable disposable = enumerator as global::System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(global::ModuleLoading.ModuleUninitializer.@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			// Creating the instance here subscribes to the unload events the first time the type
			// is used, before any AddHandler call can run.
			ModuleUninitializer._ModuleUninitializer = new global::ModuleLoading.ModuleUninitializer();
		}

		/// <summary>
		/// Shared by AddHandler and SingletonDomainUnload so registration and invocation never
		/// overlap.
		/// </summary>
		private static object @lock = new object();

		internal static global::ModuleLoading.ModuleUninitializer _ModuleUninitializer;
	}
}
namespace ModuleLoading
{
	/// <summary>
	/// Carries no message of its own; only the parameterless and serialization constructors exist.
	/// </summary>
	[global::System.Serializable]
	internal class OpenMPWithMultipleAppdomainsException : global::System.Exception
	{
		protected OpenMPWithMultipleAppdomainsException(global::System.Runtime.Serialization.SerializationInfo info, global::System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}

/// <summary>
/// Eight-byte handle slot; ReleaseHandle is idempotent because it clears the slot after passing a
/// non-zero value to Module1.cox.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandleA
{
	[SpecialName]
	public unsafe static void ReleaseHandle(NativeHandleA* A_0)
	{
		// Reads the struct's 8 bytes as a signed long and reinterprets the bits as ulong, so a
		// value such as -1 becomes 18446744073709551615 and still counts as non-zero.
		ulong num = (ulong)(*(long*)A_0);
		if (num != 0UL)
		{
			// The handle is released first and the slot zeroed afterwards; a later call then reads
			// 0 and skips the release.
			Module1.cox(num);
			*(long*)A_0 = 0L;
		}
	}

	private long handle;
}

/// <summary>
/// Sixteen-byte object whose Destroy always forwards the pointer to Module1.cwd, with no null test
/// and no clearing afterwards.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeObjectA
{
	[SpecialName]
	public unsafe static void Destroy(NativeObjectA* A_0)
	{
		Module1.cwd(A_0);
	}

	private long data;
}

/// <summary>
/// Same release-once pattern as NativeHandleA, routed to Module1.cpy.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandleB
{
	[SpecialName]
	public unsafe static void ReleaseHandle(NativeHandleB* A_0)
	{
		ulong num = (ulong)(*(long*)A_0);
		if (num != 0UL)
		{
			Module1.cpy(num);
			*(long*)A_0 = 0L;
		}
	}

	private long handle;
}

/// <summary>
/// Same pattern as NativeObjectA, routed to Module1.cxi.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeObjectB
{
	[SpecialName]
	public unsafe static void Destroy(NativeObjectB* A_0)
	{
		Module1.cxi(A_0);
	}

	private long data;
}

/// <summary>
/// Same release-once pattern, routed to Module1.cpu.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandleC
{
	[SpecialName]
	public unsafe static void ReleaseHandle(NativeHandleC* A_0)
	{
		ulong num = (ulong)(*(long*)A_0);
		if (num != 0UL)
		{
			Module1.cpu(num);
			*(long*)A_0 = 0L;
		}
	}

	private long handle;
}

/// <summary>
/// Same release-once pattern, routed to Module1.cpk.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeHandleD
{
	[SpecialName]
	public unsafe static void ReleaseHandle(NativeHandleD* A_0)
	{
		ulong num = (ulong)(*(long*)A_0);
		if (num != 0UL)
		{
			Module1.cpk(num);
			*(long*)A_0 = 0L;
		}
	}

	private long handle;
}

/// <summary>
/// Same pattern as NativeObjectA, routed to Module1.cxn.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct NativeObjectC
{
	[SpecialName]
	public unsafe static void Destroy(NativeObjectC* A_0)
	{
		Module1.cxn(A_0);
	}

	private long data;
}

namespace NetBridge
{
	/// <summary>
	/// Per-segment data for a text line; SetFinalSegment reads another instance's
	/// lineSystemBasedGeometry to reshape this one's finalSegment.
	/// </summary>
	internal class SegmentProperties
	{
		public SegmentProperties()
		{
		}

		/// <summary>
		/// Acts only when finalSegment is a space, and needs finalSegment and the argument to be
		/// non-null. It intersects the space's edge line (from P0 along E2) with two lines along
		/// the neighbour's E1, through its P0 and P2. The code treats each result as a factor of
		/// E2. Example: P0=(0,0), E2=(0,10), factors 0.2 and 0.8 give corners (0,2), (0,2)+E1 and
		/// (0,8). If either intersection fails, finalSegment stays unchanged.
		/// </summary>
		public void SetFinalSegment(SegmentProperties rightnonSepSegmProps)
		{
			TextLineSegment textLineSegment = this.finalSegment;
			if (textLineSegment.IsSpace())
			{
				DoubleParallelogram doubleParallelogram = new DoubleParallelogram(rightnonSepSegmProps.lineSystemBasedGeometry);
				// Placeholders that the ref parameter overwrites; they are only used when the call
				// reports success.
				double num = 0.0;
				double num2 = 0.0;
				if (IntVector2D.FindLineIntersectionPoint(textLineSegment.Geometry.P0, textLineSegment.Geometry.E2, (IntVector2D)doubleParallelogram.P0, (IntVector2D)doubleParallelogram.E1, ref num))
				{
					// The second intersection is tried only after the first succeeds; both are
					// needed to build the new shape.
					if (IntVector2D.FindLineIntersectionPoint(textLineSegment.Geometry.P0, textLineSegment.Geometry.E2, (IntVector2D)doubleParallelogram.P2, (IntVector2D)doubleParallelogram.E1, ref num2))
					{
						IntVector2D e = textLineSegment.Geometry.E2;
						DoubleVector2D doubleVector2D = num * e;
						DoubleVector2D lhs = textLineSegment.Geometry.P0 + doubleVector2D;
						// Adding the space's own E1 keeps the original width across the line while
						// only the extent along E2 changes.
						DoubleVector2D doubleVector2D2 = lhs + textLineSegment.Geometry.E1;
						IntVector2D e2 = textLineSegment.Geometry.E2;
						DoubleVector2D doubleVector2D3 = num2 * e2;
						IntVector2D intVector2D = (IntVector2D)(textLineSegment.Geometry.P0 + doubleVector2D3);
						// The double-valued corners are converted to IntVector2D here, so the new
						// geometry is integer-based like the original.
						IntParallelogram geometry = new IntParallelogram((IntVector2D)lhs, (IntVector2D)doubleVector2D2, intVector2D);
						this.finalSegment = textLineSegment.GenerateOneSpaceSegment(geometry);
					}
				}
			}
		}

		public int BlankWidth;

		public int Pitch;

		public int Thickness;

		/// <summary>
		/// Lines of the same LineSystem are not read by SetFinalSegment.
		/// </summary>
		public LineSystem lineSystem;

		/// <summary>
		/// Read from the neighbouring instance, not from this one, when SetFinalSegment clips a
		/// space.
		/// </summary>
		public DoubleParallelogram lineSystemBasedGeometry;

		/// <summary>
		/// Replaced by SetFinalSegment with a regenerated space segment when clipping succeeds.
		/// </summary>
		public TextLineSegment finalSegment;
	}
}

/// <summary>
/// Opaque buffer: StructLayout Size fixes the total at 29 bytes, while the single long covers only
/// the first 8. UnsafeValueType asks the runtime to guard this buffer against overruns. The
/// NativeBlock types that follow use the same scheme at other sizes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 29)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock29
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 30)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock30
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 31)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock31
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock32
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 34)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock34
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 35)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock35
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock36
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 37)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock37
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 38)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock38
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 39)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock39
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock40
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 41)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock41
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 42)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock42
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 43)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock43
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock44
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 45)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock45
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 47)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock47
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock48
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 49)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock49
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 50)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock50
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 51)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock51
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 52)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock52
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 60)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock60
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 62)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock62
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 66)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock66
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 67)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock67
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 68)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock68
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 69)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock69
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 85)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock85
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 88)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock88
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 89)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock89
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 90)]
[UnsafeValueType]
[NativeCppClass]
internal struct NativeBlock90
{
	private long data;
}

/// <summary>
/// From here the blocks declare an int as their only field, so the named part is 4 bytes and the
/// rest of the declared size is reserved.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36B
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44B
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20B
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28B
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36C
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 44)]
[NativeCppClass]
internal struct NativeBlock44C
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 76)]
[NativeCppClass]
internal struct NativeBlock76
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12B
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 84)]
[NativeCppClass]
internal struct NativeBlock84
{
	private int data;
}

/// <summary>
/// Native objects kept as fixed-size raw storage; their contents are reachable only through native
/// code, not through managed fields.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 88)]
[NativeCppClass]
internal struct CBarcode
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct CBarcodeParam
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct CBarcodeResult
{
	private long data;
}

/// <summary>
/// At 152 bytes this is the largest block in the file; as elsewhere, only the first 8 bytes are
/// named.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
internal struct CDictionaryWordCandidate
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct CFontResult
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 32)]
[NativeCppClass]
internal struct NativeBlock32B
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12C
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct NativeBlock48B
{
	private long data;
}

/// <summary>
/// Unlike the other C-named structs here, this one is marked UnsafeValueType, so its 128 bytes get
/// overrun guards.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 128)]
[UnsafeValueType]
[NativeCppClass]
internal struct CImgPdfCharacterParser
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CImgPdfFontNameParser
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 24)]
[NativeCppClass]
internal struct CImgPdfFontParser
{
	private long data;
}

/// <summary>
/// Uses a double as its named field; 48 bytes is room for six doubles, though only the first is
/// named.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
[UnsafeValueType]
internal struct CImgTrafo
{
	private double data;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct CIntermediateLanguageResult
{
	private long data;
}

/// <summary>
/// Here the declared size equals the int field exactly, so no extra bytes are reserved.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct CLanguage
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CLanguageList
{
	private long data;
}

/// <summary>
/// An int field inside an 8-byte block: the last 4 bytes are reserved but unnamed.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CLanguageProposal
{
	private int data;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CLanguageProposalList
{
	private long data;
}

[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct CLanguageResult
{
	private long data;
}
