/*
 * Defines an exception that carries a failure kind, a severity and an English message, plus a
 * routine that writes a report of it to a log. A Hint is built either from a HintType, for which
 * the constructor picks the severity and text from a fixed table, or from free text, which is
 * marked Unknown and Error. The three values are readonly and exposed only through getters, so
 * they cannot change after construction. WriteDetails combines them with the method and stack
 * information the runtime records once the object has been thrown.
 */
using System;
using System.IO;

namespace EvroLia.Messaging
{
	/// Enumeration of all types of hints available to Hint class.
	public enum HintType { Duplicate, 
		ForbiddenDataAccess, InvalidBlockSequence,
		InvalidDocumentObjectRelation, InvalidGeometryOperation, 
		InvalidGraph, InvalidParallelogram, InvalidParaxialRectangle, 
		InvalidRectangle, InvalidSearchStep,
		InvalidStraightLine, SingularMatrix, InvalidFontInformation, 
		MissingResource, UnexpectedPDFFormat, NotImplementedYet,
		Unknown,
		DivisionByZero, ErrLessOrMorePagesThanOne, ErrPdfConversionFailed, Exception,
		ImplementationError, IndexOutOfRange_VariableShouldNotBeEmpty_SeeStacktrace,
		InternalDataIncosistency, InternalGraphicsError, InvalidType,
		LineFontEstimator_NoFontInformationAvailableForLine, MaxRecursionDepth, NotApplicable,
		NotParentChildCompatible, ObjectIsReadOnly, OrientationMismatch,
		PARALLELOGRAM_NOT_ORDERED_COUNTERCLOCKWISE, PRG_ASSERT_FAILED, PrimitiveTypeUnknown,
		RECTANGLE_POINTS_OVERLAP, RectangleDimensionInconsistent, StartNodeNotFoundOrNotExisting,
		SystemError, TrafoMatrixNotInvertible, VECTOR_MUST_NOT_BE_NULL,
		invalidParameterNullRef, invalidParameters,
		/// <summary>
		/// The alias has the same underlying value as InvalidParallelogram, so the
		/// InvalidParallelogram case in the constructor also handles InvalidPgram, and the two
		/// compare equal.
		/// </summary>
		InvalidPgram = InvalidParallelogram
	};
	/// Enumeration of categories applicable to Hint objects.
	public enum HintCategory { Info, Error, Fatal, Unknown };
	/// <date>2011/08/25</date>
	/// <summary>Failure report (subclass of ApplicationException)</summary>
	public class Hint : ApplicationException
	{
		// *** FIELDS
		/// <summary>See display appropriate message, write into log file, etc.</summary>
		protected readonly HintType _HintType;
		/// <summary>Describes severity level of condition.</summary>
		protected readonly HintCategory _HintCategory;
		/// <summary>Hint message in (English) text form.</summary>
		protected readonly String _MessageText;

		// *** CONSTRUCTORS
		/// <summary>Creates new Hint object based on an enumeration value.</summary>
		public Hint(HintType hintType) {
			// The parameterless base constructor runs first, so no text reaches the inherited
			// Exception.Message; callers wanting the hint's text must read MessageText.
			_HintType = hintType;
			// Only the listed kinds, each of them Error, get a category and text. Any other kind,
			// such as Duplicate, DivisionByZero or Unknown, reaches the default branch and keeps
			// the fields' default values: category Info, the enum's first member, and a null
			// MessageText.
			switch(hintType) {
				case  HintType.InvalidBlockSequence: {
						  _HintCategory = HintCategory.Error;
						  _MessageText = "Block successors/predecessors should reside at same document level.";
						  break;
					  }
				case  HintType.InvalidDocumentObjectRelation: {
																  _HintCategory = HintCategory.Error;
																  _MessageText = "Impossible parent-child relation between document objects.";
																  break;
															  }
				case  HintType.InvalidGeometryOperation: {
															 _HintCategory = HintCategory.Error;
															 _MessageText = "Impossible geometrical operation.";
															 break;
														 }
				case  HintType.InvalidGraph: {
												 _HintCategory = HintCategory.Error;
												 _MessageText = "No completely connected directed graph.";
												 break;
											 }
				case  HintType.InvalidParallelogram: {
														 _HintCategory = HintCategory.Error;
														 _MessageText = "Empty parallelogram or specified corners in wrong order.";
														 break;
													 }
				case  HintType.InvalidRectangle: {
													 _HintCategory = HintCategory.Error;
													 _MessageText = "Invalid rectangle.";
													 break;
												 }
				case  HintType.InvalidParaxialRectangle: {
															 _HintCategory = HintCategory.Error;
															 _MessageText = "Invalid paraxial rectangle.";
															 break;
														 }
				case  HintType.InvalidSearchStep: {
													  _HintCategory = HintCategory.Error;
													  _MessageText = "Graph search lead to invalid path candidates.";
													  break;
												  }
				case  HintType.InvalidStraightLine: {
														_HintCategory = HintCategory.Error;
														_MessageText = "Encountered invalid straight line during geometrical processing.";
														break;
													}
				case  HintType.SingularMatrix: {
												   _HintCategory = HintCategory.Error;
												   _MessageText = "Operation does not work with singular matrix.";
												   break;
											   }
				case HintType.InvalidFontInformation: {
														  _HintCategory = HintCategory.Error;
														  _MessageText = "Invalid font information.";
														  break;
													  }

				case  HintType.MissingResource: {
													_HintCategory = HintCategory.Error;
													_MessageText = "Resource missing.";
													break;
												}
				case  HintType.UnexpectedPDFFormat: {
														_HintCategory = HintCategory.Error;
														_MessageText = "Unexpected PDF format.";
														break;
													}
				case HintType.NotImplementedYet: {
													 _HintCategory = HintCategory.Error;
													 _MessageText = "Not implemented yet.";
													 break;
												 }
				default: { break; }
			}
		}
		/// <summary>Creates new Hint object based on a String.</summary>
		public Hint(String messageText) {
			// Free-text hints are always Unknown and Error, whatever the text says. A null
			// argument is stored unchanged, so MessageText can be null here too.
			_HintType = HintType.Unknown;
			_HintCategory = HintCategory.Error;
			_MessageText = messageText;
		}
		// *** PROPERTIES
		/// <summary>See Field <see cref="_HintType"/>.</summary>
		public HintType TypeOfHint { get { return _HintType; } }
		/// <summary>See Field <see cref="_HintCategory"/>.</summary>
		public HintCategory CategoryOfHint { get { return _HintCategory; } }
		/// <summary>See Field <see cref="_MessageText"/>.</summary>
		public String MessageText { get { return _MessageText;  } }
		// *** METHODS
		/// <summary>Export information about Hint.</summary>
		public void WriteDetails(StreamWriter logWriter) {
			// Each WriteLine appends its own line terminator, so the two embedded newlines plus
			// that terminator leave blank lines separating this report from earlier log output.
			// The writer belongs to the caller and is neither flushed nor closed here.
			logWriter.WriteLine("\n\n");
			// TargetSite is filled in by the runtime only after the hint has been thrown. For a
			// Hint that was created but never thrown it is null, and the format call then leaves
			// the slot empty.
			logWriter.WriteLine("***Message from {0}:", TargetSite);
			// For a hint built from an unlisted type, MessageText is null, so this line prints
			// only the surrounding markers.
			logWriter.WriteLine(">> {0} <<", MessageText);
			logWriter.WriteLine("Call stack:");
			// Like TargetSite, StackTrace is null on an instance that was never thrown, so the
			// call-stack section is empty in that case.
			logWriter.WriteLine(StackTrace);
		}
	}  // end-of-class Hint
}
