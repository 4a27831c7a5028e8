/*
 * Reads a DICOM data set from stream B into ImageGear metadata trees. V is the entry point: it
 * settles the transfer syntax, optionally adds Part 10 preamble and meta-information nodes, and
 * then U reads the data set with one YFC reader shared by every nested call. Sequences and items
 * recurse through T and S, which raise and lower the reader's nesting level. Plain elements go to
 * O, which records image geometry and the pixel-data location and stores a leaf, or appends the
 * value to the previous leaf through P and Q. YFC holds the current tag, length, VR and decoded
 * value, and its private readers decode values by VR.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.DICOM;

namespace A
{
	internal partial class DicomCodec : LY
	{
		internal partial class ZFC
		{
			/// <summary>
			/// Copies Rows, Columns and Bits Allocated of group 0x28 into D.A, D.B and D.C. HB
			/// lives on the shared reader, so a flag set at nesting level 0 stays set for later
			/// elements; the switch runs only when the level GB is nonzero and HB is true.
			/// </summary>
			void M( YFC element )
			{
				if( element.VC == 0x28 ) // hexadecimal 0x28 equals decimal 40
				{
					if( element.GB == 0 )
					{
						if( !element.HB )
						{
							element.HB = true;
						}
					}

					if( element.GB != 0 || !element.HB )
					{
						if( element.HB )
						{
							switch( element.SC )
							{
								case ImGearDICOMTagsIDs.Rows:
									// DB takes the first element when the value is an array,
									// otherwise the scalar itself.
									D.A = element.DB();
									break;
								case ImGearDICOMTagsIDs.Columns:
									D.B = element.DB();
									break;
								case ImGearDICOMTagsIDs.BitsAllocated:
									D.C = element.DB();
									break;
							}
						}
					}
				}
			}

			/// <summary>
			/// Chooses the pixel-data VR from the 0x00280101 leaf, read as bitsStored. A value
			/// above 8 gives OtherWordString, so 12 gives OW and 8 gives OB. A missing or non-leaf
			/// node leaves bitsStored at 0 and gives OB. For an array value only the first element
			/// counts.
			/// </summary>
			ImGearDICOMValueRepresentations N( ImGearMetadataTree tree )
			{
				int bitsStored = 0;
				ImGearMetadataNode node = tree.Children.LookUp( 0x00280101 ); //method of ImGearMetadataNodeList
				if( node is ImGearMetadataLeaf )
				{
					ImGearMetadataLeaf leaf = ( ImGearMetadataLeaf )node;
					if( leaf.Data is Array )
					{
						Array array = ( Array )leaf.Data;
						bitsStored = Convert.ToInt32( array.GetValue( 0 ) );
					}
					else
					{
						bitsStored = Convert.ToInt32( leaf.Data );
					}
				}
				if( bitsStored > 8 )
				{
					return ImGearDICOMValueRepresentations.OtherWordString;
				}
				return ImGearDICOMValueRepresentations.OtherByteString;
			}

			/// <summary>
			/// Stores one plain element under parent. First M updates the image geometry, then
			/// top-level Pixel Data and Number Of Frames values are copied into E, and last the
			/// value is kept as a leaf or merged into the previous one.
			/// </summary>
			void O( ImGearMetadataTree parent, YFC element )
			{
				M( element );

				if( element.SC == ImGearDICOMTagsIDs.PixelData )
				{
					// Only level 0 is recorded, so pixel data inside a sequence or item does not
					// overwrite E.J and E.K.
					if( element.GB == 0 )
					{
						E.J = element.Z;
						E.K = element.BB;
					}
				}

				if( element.SC == ImGearDICOMTagsIDs.NumberOfFrames )
				{
					if( element.GB == 0 )
					{
						E.M = element.Y;
					}
				}

				// Elements with element number 0 (group length tags such as 0x00280000) and the
				// two delimitation tags never become leaves.
				if( element.WC != 0 
					&& element.SC != ImGearDICOMTagsIDs.SequenceDelimitationItem 
					&& element.SC != ImGearDICOMTagsIDs.ItemDelimitationItem )
				{
					// A merge is tried only when combineItems was given to the reader (CB), the
					// previous tag TC equals this tag and the previous VR QC equals this one. If P
					// returns false, a new leaf is added instead.
					if( element.CB )
					{
						if( element.TC == element.SC )
						{
							if( element.QC == element.PC )
							{
								if( P( parent, element.OC, element.PC ) )
								{
									//
									// Well, this item information has been added to
									// the existing one so we need not to create
									// another item.
									//
									return;
								}
							}
						}
					}

					//
					// Creating and inserting new item
					//
					int index = parent.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.DICOM,
															   ( int )element.SC, element.OC, element.PC, R( element.SC ) ) );
				}
			}

			/// <summary>
			/// Appends value to the array held by the last child leaf of parent and reports whether
			/// it did; false makes O add a new leaf. A scalar is wrapped by Q first and the call
			/// repeats. An empty array counts as merged and changes nothing. When the last leaf's
			/// data is null, cannot be wrapped, or is empty, that leaf is removed before returning
			/// false, so the new leaf takes its place.
			/// </summary>
			bool P( ImGearMetadataTree parent, object value, ImGearDICOMValueRepresentations VR )
			{
				if( parent.Children.Count == 0 || value == null )
				{
					return false;
				}

				if( value is Array )
				{
					Array image = value as Array;
					if( image.Length == 0 )
						return true;

					// Only the most recently added child can be a merge target.
					ImGearMetadataLeaf oldItem = parent.Children[parent.Children.Count - 1]
											   as ImGearMetadataLeaf;
					if( oldItem == null )
					{
						return false;
					}

					if( oldItem.Data == null )
					{
						// Meta information item (0x0002, 0x0010) may be the last inserted item
						// but we cannot combine Transfer Syntax from the metainformation and 
						// any other Pixel Data.
						parent.Children.RemoveAt( parent.Children.Count - 1 );
						return false;
					}

					Array dstImage = oldItem.Data as Array;
					if( dstImage == null )
					{
						// Actually that means that we have already placed pixel tag with
						// corrupted description but we can override it here.
						dstImage = Q( oldItem.Data, VR );
						if( dstImage == null )
						{
							parent.Children.RemoveAt( parent.Children.Count - 1 );
							return false;
						}
						oldItem.Data = dstImage;
					}

					if( dstImage.Length == 0 )
					{
						// that always happens with corrupted pixel data
						parent.Children.RemoveAt( parent.Children.Count - 1 );
						return false;
					}

					// The result type follows the existing data, and VR picks signed or unsigned
					// for 16- and 32-bit integers. Any other array type is not merged.
					Array newImage;
					if( dstImage is byte[] )
					{
						newImage = new byte[image.Length + dstImage.Length];
					}
					else if( dstImage is short[] )
					{
						if( VR == ImGearDICOMValueRepresentations.SignedShort )
						{
							newImage = new short[image.Length + dstImage.Length];
						}
						else
						{
							newImage = new ushort[image.Length + dstImage.Length];
						}
					}
					else if( dstImage is int[] )
					{
						if( VR == ImGearDICOMValueRepresentations.SignedLong )
						{
							newImage = new int[image.Length + dstImage.Length];
						}
						else
						{
							newImage = new uint[image.Length + dstImage.Length];
						}
					}
					else if( dstImage is float[] )
					{
						newImage = new float[image.Length + dstImage.Length];
					}
					else if( dstImage is double[] )
					{
						newImage = new double[image.Length + dstImage.Length];
					}
					else if( dstImage is string[] )
					{
						newImage = new string[image.Length + dstImage.Length];
					}
					else
						return false;

					// Old values come first, then new ones: 3 existing and 2 new elements give a
					// 5-element array with the new values at indexes 3 and 4.
					Array.Copy( dstImage, 0, newImage, 0, dstImage.Length );
					Array.Copy( image, 0, newImage, dstImage.Length, image.Length );

					oldItem.Data = newImage;
					return true;
				}

				// Q returns null for unsupported types, and the repeated call then returns false
				// at the null check.
				return P( parent, Q( value, VR ), VR );
			}

			/// <summary>
			/// Wraps a boxed scalar in a one-element array of matching element type, with VR
			/// choosing signed or unsigned for short and int. Any other type gives null.
			/// </summary>
			Array Q( object value, ImGearDICOMValueRepresentations VR )
			{
				if( value is byte )
				{
					return new byte[] { ( byte )value };
				}
				if( value is short )
				{
					if( VR == ImGearDICOMValueRepresentations.SignedShort )
					{
						return new short[] { ( short )value };
					}
					else
					{
						return new ushort[] { ( ushort )value };
					}
				}
				else if( value is int )
				{
					if( VR == ImGearDICOMValueRepresentations.SignedLong )
					{
						return new int[] { ( int )value };
					}
					else
					{
						return new uint[] { ( uint )value };
					}
				}
				else if( value is float )
				{
					return new float[] { ( float )value };
				}
				else if( value is double )
				{
					return new double[] { ( double )value };
				}
				else if( value is string )
				{
					return new string[] { ( string )value };
				}
				else
					return null;
			}

			bool R( ImGearDICOMTagsIDs id )
			{
				return ImageTags.Contains( id );
			}

			/// <summary>
			/// Reads one Item into a new node and adds it to parent once its contents are read. EB
			/// before and FB after keep GB equal to the nesting depth that M and O test. With
			/// length CO the item ends at an Item Delimitation tag. Otherwise it ends once RC bytes
			/// past the start position have been consumed; for example, RC 20 from position 100
			/// stops when the position reaches 120. Either loop also stops when the status leaves
			/// StatusKind.Second, and that status is returned.
			/// </summary>
			StatusKind S( ImGearMetadataTree parent, YFC element )
			{
				bool explicitVR = C.J;
				ImGearMetadataFormats metaFormat = ImGearMetadataFormats.DICOM;
				ImGearDICOMTagsIDs metaValue = element.SC;
				ImGearMetadataTree item = new ImGearMetadataTree( metaFormat, ( int )metaValue );

				element.EB();

				// RC here is still the item's own length, because the children have not been read
				// into the shared element yet.
				if( element.RC == CO )
				{
					while( element.SC != ImGearDICOMTagsIDs.ItemDelimitationItem
						   && element.MC == StatusKind.Second )
					{
						element.CD( explicitVR );
						// Elements whose VR, length or value did not fit (StatusKind.Third), or
						// whose status is 0, are not stored.
						if( element.MC != StatusKind.Third )
						{
							if( element.MC != 0 )
							{
								if( element.PC == ImGearDICOMValueRepresentations.SequenceOfItems )
								{
									StatusKind status = T( item, element );
								}
								else if( element.SC == ImGearDICOMTagsIDs.Item )
								{
									StatusKind status = S( item, element );
								}
								else
								{
									O( item, element );
								}
							}
						}
					}
				}
				else
				{
					// Offset and length are captured before CD overwrites RC and moves the stream.
					uint offset = ( uint )B.GB;
					uint length = element.RC;
					while( length > B.GB - offset
						   && element.MC == StatusKind.Second )
					{
						StatusKind status = element.CD( explicitVR );
						if( element.MC != StatusKind.Third )
						{
							if( element.MC != 0 )
							{
								// In this defined-length branch a nested Item tag goes to O rather
								// than S.
								if( element.PC == ImGearDICOMValueRepresentations.SequenceOfItems )
								{
									T( item, element );
								}
								else
								{
									O( item, element );
								}
							}
						}
					}
				}

				// The node is added even when reading stopped early, so a partly read item is
				// kept.
				parent.Children.Add( item );
				element.FB();
				return element.MC;
			}

			/// <summary>
			/// Reads a sequence the way S reads an item: a new node for the sequence tag, one
			/// nesting level deeper, ended by a Sequence Delimitation tag for length CO or by RC
			/// consumed bytes for a defined length. Unlike S, both branches send nested Item tags
			/// to S, so items become child nodes of the sequence node.
			/// </summary>
			StatusKind T( ImGearMetadataTree parent, YFC element )
			{
				bool explicitVR = C.J;
				ImGearMetadataFormats metaFormat = ImGearMetadataFormats.DICOM;
				ImGearDICOMTagsIDs metaValue = element.SC;
				ImGearMetadataTree sequence = new ImGearMetadataTree( metaFormat, ( int )metaValue );

				element.EB();

				if( element.RC == CO )
				{
					while( element.SC != ImGearDICOMTagsIDs.SequenceDelimitationItem
						   && element.MC == StatusKind.Second )
					{
						element.CD( explicitVR );

						if( element.MC != StatusKind.Third )
						{
							if( element.MC != 0 )
							{
								if( element.PC == ImGearDICOMValueRepresentations.SequenceOfItems )
								{
									StatusKind status = T( sequence, element );
								}
								else if( element.SC == ImGearDICOMTagsIDs.Item )
								{
									StatusKind status = S( sequence, element );
								}
								else
								{
									O( sequence, element );
								}
							}
						}
					}
				}
				else
				{
					uint offset = ( uint )B.GB;
					uint length = element.RC;

					while( length > B.GB - offset
						   && element.MC == StatusKind.Second )
					{
						StatusKind status = element.CD( explicitVR );

						if( element.MC != StatusKind.Third )
						{
							if( element.MC != 0 )
							{
								if( element.PC == ImGearDICOMValueRepresentations.SequenceOfItems )
								{
									StatusKind status2 = T( sequence, element );
								}
								else if( element.SC == ImGearDICOMTagsIDs.Item )
								{
									StatusKind status2 = S( sequence, element );
								}
								else
								{
									O( sequence, element );
								}
							}
						}
					}
				}

				// Added even after an early stop, so a partly read sequence is kept.
				ImGearMetadataNodeList items = parent.Children;
				items.Add( sequence );
				element.FB();
				return element.MC;
			}

			/// <summary>
			/// Reads the top-level data set into a new tree with id 7. The byte order B.BC is taken
			/// from C.I before the first element. options.GD and options.YC become the reader's
			/// option and combineItems flags, and the same reader is passed down through every T, S
			/// and O call.
			/// </summary>
			ImGearMetadataTree U( DicomFormat.DicomParameters options )
			{
				bool explicitVR = C.J;
				B.BC = C.I;

				ImGearMetadataFormats metaFormat = ImGearMetadataFormats.DICOM;
				ImGearMetadataTree dataset = new ImGearMetadataTree( metaFormat, 7 );

				YFC element = new YFC( B, D, options.GD, options.YC );

				// lastSequence stays equal to dataset here, so top-level sequences and items hang
				// directly under the data set root.
				ImGearMetadataTree lastSequence = dataset;
				StatusKind retStatus;

				// A status of StatusKind.Fourth lets the current element be stored but ends the
				// loop afterwards.
				while( element.MC == StatusKind.Second )
				{
					retStatus = element.CD( explicitVR );

					// Elements whose status is neither StatusKind.Second nor StatusKind.Fourth are skipped. The loop
					// itself ends as soon as the status is no longer StatusKind.Second.
					if( element.MC != StatusKind.Second && element.MC != StatusKind.Fourth )
					{
						continue;
					}

					if( element.PC == ImGearDICOMValueRepresentations.SequenceOfItems )
					{
						// T and S read the nested elements themselves before returning, and the
						// loop then continues with the next element.
						retStatus = T( lastSequence, element );
					}
					else if( element.SC == ImGearDICOMTagsIDs.Item )
					{
						retStatus = S( lastSequence, element );
					}
					else
					{
						O( dataset, element );
					}
				}

				return dataset;
			}

			/// <summary>
			/// With meta-information creation requested (HD), a concrete transfer syntax in
			/// options.WC replaces C and no header is read. AUTODETECT, PART_10 or UNKNOWN leaves
			/// both flags false, so nothing is read and A is not replaced. Without HD,
			/// DicomCodec.SOB decides whether a header was read. In either successful case the
			/// stream is rewound, a new root tree replaces A, and the data set from U becomes its
			/// last child.
			/// </summary>
			public void V( DicomFormat.DicomParameters options )
			{
				ImGearDICOMTransferSyntaxes ts = options.WC;
				bool createMetaInfo = options.HD;
				bool syntaxGiven = false;
				bool headerRead = false;

				if( createMetaInfo )
				{
					if( ts != ImGearDICOMTransferSyntaxes.AUTODETECT
						&& ts != ImGearDICOMTransferSyntaxes.PART_10
						&& ts != ImGearDICOMTransferSyntaxes.UNKNOWN )
					{
						syntaxGiven = true;
						C = new QFC( ts );
					}
				}
				else
				{
					headerRead = DicomCodec.SOB( B, C, options );
				}

				if( syntaxGiven | headerRead )
				{
					long pos = B.OB( 0, RDB.Begin );
					A = new ImGearMetadataTree( ImGearMetadataFormats.DICOM,
													 ( int )ImGearMetadataFormats.DICOM );

					if( headerRead )
					{
						if( C.D == ImGearDICOMTransferSyntaxes.PART_10 )
						{
							// For Part 10 files a leaf with tag 5 holding a zeroed byte array of
							// length DicomCodec.VN comes first, followed by the meta-information
							// tree from L.
							Array array = Array.CreateInstance( typeof( byte ), DicomCodec.VN );
							A.Children.Add( new ImGearMetadataLeaf( ImGearMetadataFormats.DICOM,
													 5,
													 array, DicomCodec.VN, true ) );
							// Seeking to 128 and then 4 bytes further leaves the stream at offset
							// 132, past the 128-byte preamble and the 4-byte prefix of a Part 10
							// file, where the meta information read by L begins.
							long position = B.OB( 128, RDB.Begin );

							// Set byte order to little-endian
							B.OB( 4, RDB.Current );
							// DICOM file meta information is little-endian whatever the data set's
							// syntax, so the order is set before L; U later resets it from C.I.
							B.BC = ABB.LittleEndian;

							ImGearMetadataTree metaInformation = L();
							int index = A.Children.Add( metaInformation );
						}
						else if( options.WC != ImGearDICOMTransferSyntaxes.AUTODETECT )
						{
							// A requested syntax is applied only when C.F accepts it. Otherwise
							// reading stops with a NotSupported error before any data set is read.
							if( C.F( options.WC ) )
							{
								C.C = options.WC;
							}
							else
							{
								ImGearException.ThrowError( ImGearErrorCodes.NotSupported, QHC.B( 247298 ) );
							}
						}
					}

					ImGearMetadataTree dataset = U( options );
					int index2 = A.Children.Add( dataset );
				}
			}

			//
			// This helper class contains some additional information that
			// is read in while parsing a data element.
			//
			internal partial class YFC
			{
				/// <summary>
				/// Number of values in H as set by the readers. Text readers store the byte length,
				/// and several readers force it to 1.
				/// </summary>
				int I;
				/// <summary>
				/// Group and element halves of the current tag.
				/// </summary>
				ushort C, D;
				ImGearDICOMMetadataDictRecord E;
				ImGearDICOMValueRepresentations V;
				/// <summary>
				/// Read status. It starts as StatusKind.Second, becomes First when no tag can be
				/// read and Third when a VR, length or value does not fit.
				/// </summary>
				StatusKind K;
				RFC L;
				/// <summary>
				/// Nesting depth, raised by EB and lowered by FB; 0 means the top-level data set.
				/// </summary>
				int M;
				/// <summary>
				/// Backing flag for HB, set by ZFC.M at level 0 for group 0x28.
				/// </summary>
				bool N;
				uint O, P;
				bool Q;
				long R;
				bool S;
				bool T;
				WFC X;
				/// <summary>
				/// Character set IB uses to decode text values.
				/// </summary>
				SpecificCharacterSet W = SpecificCharacterSet.Default;
				/// <summary>
				/// A is the current tag; U is what TC reports.
				/// </summary>
				ImGearDICOMTagsIDs A, U;
				VDB B;
				/// <summary>
				/// Value length of the current element as read by BD.
				/// </summary>
				uint G;
				/// <summary>
				/// Decoded value: null, a boxed scalar or an array.
				/// </summary>
				object H;
				/// <summary>
				/// Scratch holder: J.D receives raw bytes and J.C their count.
				/// </summary>
				YFC.XFC J;
				/// <summary>
				/// VR info for the current element. It starts from the dictionary and can be
				/// replaced by an explicit VR or switched to SequenceOfItems.
				/// </summary>
				ValueRepresentationInfo F;

				public YFC( VDB stream, RFC dataset )
				{
					XC( stream, dataset, false, false );
				}

				public YFC( VDB stream, RFC dataset, bool option, bool combineItems )
				{
					XC( stream, dataset, option, combineItems );
				}

				public long Y
				{
					get
					{
						return R;
					}
				}

				public uint Z
				{
					get
					{
						return O;
					}
				}

				public uint AB
				{
					get
					{
						if( Q )
						{
							return CO;
						}
						return P;
					}
				}

				public uint BB
				{
					get
					{
						return P;
					}
				}

				public bool CB
				{
					get
					{
						return T;
					}
				}

				// called only for rows, columns and bitsallocated
				// so H shoud be ushort
				public ushort DB()
				{
					// Convert.ToUInt16 turns a null value into 0 and throws OverflowException for
					// values outside 0 to 65535.
					if( H is Array )
					{
						Array val = ( Array )H;
						return Convert.ToUInt16( val.GetValue( 0 ) );
					}
					else
					{
						return Convert.ToUInt16( H );
					}
				}

				//ReadLevelNext
				public void EB()
				{
					// S and T call EB before reading their contents and FB before returning, so M
					// is back to its earlier value afterwards.
					M++;
				}

				// ReadLevelPrev
				public void FB()
				{
					M--;
				}

				public int GB
				{
					get
					{
						return M;
					}
				}

				public bool HB
				{
					get
					{
						return N;
					}
					set
					{
						N = value;
					}
				}

				private bool ValueFits()
				{
					// The whole value must fit in the stream. If it does not, the status becomes
					// StatusKind.Third, the count becomes 0 and the value becomes null, so later code sees no
					// value.
					if( B.KB( B.GB + G ) )
					{
						return true;
					}
					K = StatusKind.Third;
					I = 0;
					H = null;
					return false;
				}

				private void IB( ImGearDICOMValueRepresentations vr )
				{
					if( !ValueFits() )
					{
						return;
					}
					I = ( int )G;
					J.C = I;
					B.MB( J.D, 0, I );
					H = W.Decode( J.D, 0, I, vr );
				}

				private void JB()
				{
					if( !ValueFits() )
					{
						return;
					}
					I = ( int )G;
					H = B.LC( I );
				}

				void KB()
				{
					I = 1;
					if( SC != ImGearDICOMTagsIDs.Item 
						&& RC != CO )
					{
						IB( ImGearDICOMValueRepresentations.None );
					}
				}

				private void LB()
				{
					IB( ImGearDICOMValueRepresentations.ApplicationEntity );
				}

				private void MB()
				{
					IB( ImGearDICOMValueRepresentations.AgeString );
				}

				private void NB()
				{
					JC();
					I = ( int )G / 4;
					if( H != null )
					{
						if( H is Array )
						{
							ushort[] val = ( ushort[] )H;
							uint[] arr = new uint[val.Length / 2];
							for( int i = 0; i < arr.Length; ++i )
							{
								arr[i] = ( uint )( val[i * 2] << 16 | val[i * 2 + 1] );
							}

							if( arr.Length == 1 )
							{
								H = arr[0];
							}
							else
							{
								H = arr;
							}
						}
						else
						{
							H = ( uint )H;
						}
					}
				}

				private void OB()
				{
					IB( ImGearDICOMValueRepresentations.CodeString );
				}

				private void PB()
				{
					IB( ImGearDICOMValueRepresentations.Date );
				}

				private void QB()
				{
					// Decimal strings are parsed with the invariant culture. Empty or unparsable
					// entries become 0, and a value that did not fit also ends as 0.0 rather than
					// null.
					IB( ImGearDICOMValueRepresentations.DecimalString );
					if( H is Array )
					{
						String[] va = ( String[] )H;
						double[] dva = new double[va.Length];

						for( int i = 0; i < va.Length; ++i )
						{
							if( !String.IsNullOrEmpty( va[i] ) )
							{
								double.TryParse( va[i], 
												 System.Globalization.NumberStyles.Any, 
												 System.Globalization.CultureInfo.InvariantCulture, 
												 out dva[i] );
							}
						}

						H = dva;
					}
					else
					{
						double d = 0;
						String s = ( string )H;
						if( !String.IsNullOrEmpty( s ) )
						{
							double.TryParse( s, 
											 System.Globalization.NumberStyles.Any, 
											 System.Globalization.CultureInfo.InvariantCulture, 
											 out d );
						}
						H = d;
					}
				}

				private void RB()
				{
					IB( ImGearDICOMValueRepresentations.DateTime );
				}

				// OF - (float) or Float (4-bytes)
				private void SB() // ReadOFValue
				{
					if( !ValueFits() )
					{
						return;
					}
					// Example: G 12 gives I 3 and three floats from byte offsets 0, 4 and 8 of
					// J.D. A single value comes through B.JC instead.
					I = ( int )( G / 4 ); // FLOAT_4_SIZE
					if( I == 1 )
					{
						float v = ( float )B.JC(); // ReadFloat
						H = v;
					}
					else
					{
						Type t = typeof( float );
						H = Array.CreateInstance( t, I );
						J.C = I * 4;
						B.MB( J.D, 0, J.C );

						float[] d = ( float[] )H;
						for( int i = 0; i < I; ++i )
						{
							d[i] = CBB.M( J.D, i * 4 );
						} // for
					} // else
				}

				// OD - 64 bit floating point IEEE 754:1985 (8 bytes)
				private void TB()
				{
					if( !ValueFits() )
					{
						return;
					}
					// Example: G 16 gives two doubles from byte offsets 0 and 8.
					I = ( int )( G / 8 ); // DOUBLE_8_SIZE
					if( I == 1 )
					{
						double v = ( double )B.KC(); // ReadDouble
						H = v;
					}
					else
					{
						Type t = typeof( double );
						H = Array.CreateInstance( t, I );
						J.C = I * 8;
						B.MB( J.D, 0, J.C );

						double[] d = ( double[] )H;
						for( int i = 0; i < I; ++i )
						{
							d[i] = CBB.N( J.D, i * 8 );
						} // for
					} // else
				}

				private void UB()
				{
					IB( ImGearDICOMValueRepresentations.IntegerString );
					// If any entry fails with a format or cast error, the whole result becomes a
					// single 0. Other system errors, such as overflow, are rethrown.
					if( H is Array )
					{
						String[] isa = ( String[] )H;
						long[] isla = new long[isa.Length];
						try
						{
							for( int i = 0; i < isa.Length; ++i )
							{
								isla[i] = Convert.ToInt64( isa[i] );
							}
						}
						catch( System.SystemException ex )
						{
							isla = new long[1];
							if( !( ex is FormatException
								   || ex is InvalidCastException ) )
								throw;
						}

						H = isla;
					}
					else
					{
						// A null string, as left when the value did not fit, converts to 0.
						long l = 0;
						try
						{
							l = Convert.ToInt64( ( string )H );
						}
						catch( System.SystemException ex )
						{
							if( !( ex is FormatException
								   || ex is InvalidCastException ) )
								throw;
						}

						H = l;
					}
				}

				private void VB() // LO
				{
					IB( ImGearDICOMValueRepresentations.LongString );
				}

				private void WB() // LT
				{
					IB( ImGearDICOMValueRepresentations.LongText );
				}

				private void XB()
				{
					if( RC != CO )
					{
						JB();
					}
					I = 1;
				}

				/// <summary>
				/// Same pattern as XB, with the float reader SB.
				/// </summary>
				private void YB()
				{
					if( RC != CO )
					{
						SB();
					}
					I = 1;
				}

				/// <summary>
				/// Same pattern as XB, with the 16-bit reader JC.
				/// </summary>
				private void ZB() // US 2 bytes
				{
					if( RC != CO )
					{
						JC();
					}
					I = 1;
				}

				private void AC() // PN
				{
					IB( ImGearDICOMValueRepresentations.PersonName );
				}

				private void BC() // SH
				{
					IB( ImGearDICOMValueRepresentations.ShortString );
				}

				private void CC()
				{
					if( !ValueFits() )
					{
						return;
					}
					// Example: G 8 gives two ints, each converted with the current byte order
					// B.BC.
					I = ( int )( G / 4 ); // INT_4_SIZE
					if( I == 1 )
					{
						int n = B.FC();
						H = n;
					}
					else
					{
						H = Array.CreateInstance( typeof( int ), I );
						J.C = I * 4;
						B.MB( J.D, 0, J.C );

						int[] narr = ( int[] )H;
						for( int i = 0; i < I; ++i )
						{
							narr[i] = CBB.G( J.D, i * 4, B.BC );
						} // for
					} // else
				}

				/// <summary>
				/// Sets only the count; H and G are left unchanged.
				/// </summary>
				private void DC()
				{
					I = 1;
				}

				private void EC()
				{
					if( !ValueFits() )
					{
						return;
					}
					// Example: G 6 gives three shorts from byte offsets 0, 2 and 4.
					I = ( int )( G / 2 );
					if( I == 1 )
					{
						short s = B.DC();
						H = s;
					}
					else
					{
						H = Array.CreateInstance( typeof( short ), I );
						J.C = I * 2;
						B.MB( J.D, 0, J.C );

						short[] sa = ( short[] )H;
						for( int i = 0; i < I; ++i )
						{
							sa[i] = CBB.C( J.D, i * 2, B.BC );
						} // for
					} // else
				}

				private void FC() // ST
				{
					IB( ImGearDICOMValueRepresentations.ShortText );
				}

				private void GC() // TM
				{
					IB( ImGearDICOMValueRepresentations.Time );
				}

				private void HC() // UI
				{
					IB( ImGearDICOMValueRepresentations.UniqueIdentifier );
				}

				private void IC()
				{
					if( !ValueFits() )
					{
						return;
					}
					I = ( int )( G / 4 );
					if( I == 1 )
					{
						// The unsigned readers keep the bits of the signed value and cast them to
						// uint or ushort.
						uint ui = ( uint )B.FC();
						H = ui;
					}
					else
					{
						H = Array.CreateInstance( typeof( uint ), I );
						J.C = I * 4;
						B.MB( J.D, 0, J.C );

						uint[] uia = ( uint[] )H;
						for( int i = 0; i < I; ++i )
						{
							uia[i] = ( uint )CBB.G( J.D, i * 4, B.BC );
						} // for
					} // else
				}

				private void JC()
				{
					if( !ValueFits() )
					{
						return;
					}
					I = ( int )( G / 2 );
					if( I == 1 )
					{
						ushort us = ( ushort )B.DC();
						H = us;
					}
					else
					{
						H = Array.CreateInstance( typeof( ushort ), I );
						J.C = I * 2;
						B.MB( J.D, 0, J.C );

						ushort[] usa = ( ushort[] )H;
						for( int i = 0; i < I; ++i )
						{
							usa[i] = ( ushort )CBB.C( J.D, i * 2, B.BC );
						} // for
					} // else
				}

				private void KC()
				{
					if( RC != CO )
					{
						JB();
					}
					I = 1;
				}

				private void LC()
				{
					if( RC != CO )
					{
						IB( ImGearDICOMValueRepresentations.UnlimitedText );
					}
				}

				public StatusKind MC
				{
					get
					{
						return K;
					}
				}

				public ImGearDICOMValueRepresentations NC
				{
					get
					{
						return E.ValueRepresentation;
					}
				}

				public object OC
				{
					get
					{
						return H;
					}
				}

				public ImGearDICOMValueRepresentations PC
				{
					get
					{
						return F.ValueRepresentation;
					}
					set
					{
						F.ValueRepresentation = value;
					}
				}

				public ImGearDICOMValueRepresentations QC
				{
					get
					{
						return V;
					}
				}

				public uint RC
				{
					get
					{
						return G;
					}
				}

				public ImGearDICOMTagsIDs SC
				{
					get
					{
						return A;
					}
				}

				public ImGearDICOMTagsIDs TC
				{
					get
					{
						return U;
					}
				}

				public uint UC
				{
					get
					{
						// Example: group 0x0028 and element 0x0010 give 0x00280010.
						return ( ( uint )C << 16 | D & 65535u );
					}
				}

				public ushort VC
				{
					get
					{
						return C;
					}
				}

				public ushort WC
				{
					get
					{
						return D;
					}
				}

				/// <summary>
				/// Shared constructor body. The status starts at StatusKind.Second so the reading
				/// loops run, and the nesting level starts at 0.
				/// </summary>
				internal void XC( VDB stream, RFC dataset, bool option, bool combineItems )
				{
					this.B = stream;
					ushort num;
					this.D = ( num = 0 );
					this.C = num;
					this.G = 0u;
					K = StatusKind.Second;
					L = dataset;
					M = 0;
					O = 0u;
					J = new YFC.XFC();

					S = option;
					T = combineItems;
				}

				/// <summary>
				/// Clears the tag before each read, so a failed read leaves CommandGroupLength with
				/// length 0 instead of the previous element's values.
				/// </summary>
				public void YC()
				{
					ushort num;
					this.D = ( num = 0 );
					this.C = num;
					this.A = ImGearDICOMTagsIDs.CommandGroupLength;
					this.G = 0u;
				}

				/// <summary>
				/// Reads the 4-byte tag: group from bytes 0 and 1, element from bytes 2 and 3 in
				/// byte order B.BC, combined as group &lt;&lt; 16 | element. A dictionary entry
				/// sets both E and the starting VR F. Unknown tags get a placeholder record with VR
				/// Unknown and the default VR info, which AD may still replace.
				/// </summary>
				public void ZC()
				{
					YC();
					// A tag needs 4 bytes. If fewer remain, the status becomes StatusKind.First and the loops
					// stop.
					if( B.KB( B.GB + 4L ) )
					{
						if( DicomCodec.EO )
						{
							DicomCodec.NOB( Convert.ToString( B.GB ) );
							DicomCodec.NOB( QHC.B( 244927 ) );
						}
						B.MB( J.D, 0, 4 );
						C = ( ushort )CBB.C( J.D, 0, B.BC );
						D = ( ushort )CBB.C( J.D, 2, B.BC );
						A = ( ImGearDICOMTagsIDs )( ( uint )C << 16 | ( uint )D );

						IImGearMetadataDictRecord record = 
							ImageGear.Core.ImGearMetadataDictionary.LookUp( ImGearMetadataFormats.DICOM, ( int )A );

						if( record is ImGearDICOMMetadataDictRecord )
						{
							E = ( ImGearDICOMMetadataDictRecord )record;
							F = ValueRepresentationTable.Find( E.ValueRepresentation );
						}
						else
						{
							E = new ImGearDICOMMetadataDictRecord( 8,
																 QHC.B( 1 ),
																 ImGearDICOMValueRepresentations.Unknown,
																 0x00000001 );

							F = ValueRepresentationTable.Default;
						}
						if( DicomCodec.EO )
						{
							DicomCodec.NOB( QHC.B( 244930 ) );
							DicomCodec.NOB( Convert.ToString( ( int )A, 16 ) );
							DicomCodec.NOB( QHC.B( 244927 ) );
							DicomCodec.NOB( A.ToString() );
							DicomCodec.NOB( QHC.B( 244927 ) );
						}
					}
					else
					{
						K = StatusKind.First; // Unexpected end of file (wrong file)
					}
				}

				/// <summary>
				/// For explicit VR, reads the two VR characters after the tag, except for Item and
				/// delimitation tags, which carry none. For OB, OF, OW, SQ, UT and UN two more
				/// bytes are skipped; this is the reserved field before their 4-byte length in the
				/// DICOM explicit VR encoding. Implicit VR reads nothing and keeps the dictionary
				/// VR.
				/// </summary>
				private void AD( bool explicitVR )
				{
					if( explicitVR )
					{
						// read value rep 2 bytes
						if( A != ImGearDICOMTagsIDs.Item
							&& A != ImGearDICOMTagsIDs.ItemDelimitationItem
							&& A != ImGearDICOMTagsIDs.SequenceDelimitationItem )
						{
							if( B.KB( B.GB + 2 ) )
							{
								B.MB( J.D, 0, 2 );
								// If either byte is zero, or both are '-', F keeps the dictionary
								// VR.
								if( J.D[0] != 0 && J.D[1] != 0 )
								{
									if( J.D[0] != '-' || J.D[1] != '-' )
									{
										F = ValueRepresentationTable.Find( IBB.E( 2, J.D, 0 ) );
									}
								}

								if( DicomCodec.EO )
								{
									DicomCodec.NOB( QHC.B( 244927 ) );
									DicomCodec.NOB( F.ValueRepresentation.ToString() );
									DicomCodec.NOB( QHC.B( 244927 ) );
									DicomCodec.NOB( PC.ToString() );
									DicomCodec.NOB( QHC.B( 244927 ) );
								}
							}
							else
							{
								K = StatusKind.Third;
							}
						}

						if( F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherByteString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherFloatString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherWordString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.SequenceOfItems
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.UnlimitedText
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.Unknown )
						{
							if( A != ImGearDICOMTagsIDs.Item
									&& A != ImGearDICOMTagsIDs.ItemDelimitationItem
									&& A != ImGearDICOMTagsIDs.SequenceDelimitationItem )
							{
								if( B.KB( B.GB + 2 ) )
								{
									B.OB( 2, RDB.Current );
								}
								else
								{
									K = StatusKind.Third;
								}
							}
						}
					}
				}

				/// <summary>
				/// Reads the value length into G: 4 bytes for implicit VR, and 2 bytes for explicit
				/// VR except the long-form VRs and Item and delimitation tags, which use 4. A tag
				/// with no known VR and length CO is switched to SequenceOfItems, so the loops read
				/// it as a sequence.
				/// </summary>
				private void BD( bool explicitVR )
				{
					int n = explicitVR ? 2 : 4;
					if( explicitVR )
					{
						if( F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherByteString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherFloatString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.OtherWordString
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.SequenceOfItems
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.UnlimitedText
							|| F.ValueRepresentation == ImGearDICOMValueRepresentations.Unknown )
						{
							n = sizeof( uint );
						}

						if( A == ImGearDICOMTagsIDs.Item
							|| A == ImGearDICOMTagsIDs.ItemDelimitationItem
							|| A == ImGearDICOMTagsIDs.SequenceDelimitationItem )
						{
							n = sizeof( uint );
						}
					}

					if( B.KB( B.GB + n ) )
					{
						if( n == ( sizeof( ushort ) ) )
						{
							// A 2-byte length is widened to uint, so this form allows at most
							// 65535.
							G = ( ushort )B.DC();
						}
						else
						{
							G = ( uint )B.FC();
						}

						if( A != ImGearDICOMTagsIDs.Item )
						{
							if( E.ValueRepresentation == ImGearDICOMValueRepresentations.None
								|| E.ValueRepresentation == ImGearDICOMValueRepresentations.Unknown )
							{
								if( G == CO )
								{
									E.ValueRepresentation = ImGearDICOMValueRepresentations.SequenceOfItems;
									PC = ImGearDICOMValueRepresentations.SequenceOfItems;
								}
							}
						}

						if( DicomCodec.EO )
						{
							DicomCodec.NOB( QHC.B( 244950 ) );
							DicomCodec.NOB( Convert.ToString( ( int )RC ) );
						}
					}
					else
					{
						K = StatusKind.Third;
					}
				}
			}
		}
	}
}
