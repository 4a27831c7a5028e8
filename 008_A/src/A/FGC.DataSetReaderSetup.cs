using System;

namespace A
{
    internal partial class FGC
    {
        internal partial class CGC
        {
            #region PRIVATE_MEMBERS

            private ImageGear.Core.ImGearMetadataTree A;
            /// <summary>
            /// The stream shared by J, K and L: they read B.GB and pass values to B.OB and B.KB,
            /// and it is handed to every BGC and SFC made in this class.
            /// </summary>
            private YDB B;
            private FGC.TFC C;
            private FGC.UFC D;
            private FGC.VFC E;

            #endregion PRIVATE_MEMBERS

            #region CONSTRUCTORS

            /// <summary>
            /// Only stores the collaborators; each parameter lands in the field one letter later (A
            /// goes to B, B to C, C to D, D to E), and the tree field starts null.
            /// </summary>
            public CGC(YDB A,
                        FGC.TFC B,
                        FGC.UFC C,
                        FGC.VFC D)
            {
                this.A = null;
                this.B = A;
                this.C = B;
                this.D = C;
                this.E = D;
            }

            #endregion CONSTRUCTORS

            #region PROPERTIES_PUBLIC

            public FGC.VFC F
            {
                get { return E; }
            }
            public FGC.UFC G
            {
                get { return D; }
            }
            public ImageGear.Core.ImGearMetadataTree H
            {
                get { return A; }
            }

            #endregion PROPERTIES_PUBLIC

            #region PRIVATE_METHODS

            /// <summary>
            /// Inside this method this.A is the tree field, while bare A is the uint parameter that
            /// is passed on to SFC together with C.J. The method descends from the DataSet group
            /// node to its NumberOfFrames child, and acts only when both lookups return the
            /// expected node kinds and the leaf's NativeType is a DICOM value representation; any
            /// miss returns without doing anything.
            /// </summary>
            public void I(uint A)
            {
                ImageGear.Core.ImGearMetadataNode node = this.A.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagGroups.DataSet);
                if ((node != null) && (node is ImageGear.Core.ImGearMetadataTree))
                {
                    node = ((ImageGear.Core.ImGearMetadataTree)node).Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames);
                    if ((node != null) && (node is ImageGear.Core.ImGearMetadataLeaf))
                    {
                        ImageGear.Core.ImGearMetadataLeaf metaLeaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                        if (metaLeaf.NativeType is ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)
                        {
                            SFC pValueRep = new SFC(B, ((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames), (ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations)metaLeaf.NativeType, A, C.J);
                            pValueRep.Z();
                        }
                    }
                }
            }

            /// <summary>
            /// Reads up to B elements through one BGC and returns true only if the last element
            /// read left bRead true and neither duplicate flag was raised. A turns on the NC == PC
            /// check for each element; C is passed to DD, enables the duplicate checks on the first
            /// two elements, and switches off the rule that groups must be at least 1. Any failed
            /// check clears bRead and leaves the loop, and with B of 0 the loop never runs, so the
            /// result is false.
            /// </summary>
            public bool J(bool A, int B, bool C)
            {
                bool bRead;     // Holder to prevent breaking out in middle of loop and not returing correct information.

                bRead = false;

                ushort usGroup = 0;
                ushort usElement = 0;
                bool bDuplicateUShortNotFound = false;
                bool bDuplicateULongNotFound = false;
                ushort uiMaxValue = 0;

                FGC.CGC.BGC metaInfo = new FGC.CGC.BGC(this.B, D);
                // do until max-tag value.
                //   Start looking for the contiguous option just because they will probably
                // be first when they exist.
                for (int i = 0; i < B; i++)
                {
                    metaInfo.DD(A, C);
                    // The first element's group and element numbers are kept only so that the
                    // second element can be compared against them.
                    if (i == 0)
                    {
                        usGroup = metaInfo.VC;
                        usElement = metaInfo.WC;
                    }
                    else if (i == 1)
                    {
                        // Flags the case where, with C set, the first and second elements are both
                        // in group 0 and the second's element number is not greater than the
                        // first's. For example, (0000,0010) followed by (0000,0004) raises the
                        // flag.
                        if ((C == true) && (usGroup == 0) && (usGroup == metaInfo.VC) && (usElement >= metaInfo.WC))
                        {
                            bDuplicateUShortNotFound = true;
                        }

                        // A second flag for mode C: the second element's UC is zero.
                        if ((C == true) && (metaInfo.UC == 0))
                        {
                            bDuplicateULongNotFound = true;
                        }
                    }

                    // Contiguous only.
                    if ((C == false) && (metaInfo.VC < 1))
                    {
                        if (FGC.EO)
                            FGC.MOB(THC.B(246545), Convert.ToString((int)metaInfo.VC, 10));
                        bRead = false;
                        break;
                    }

                    // This should never happen unless undefined length exists.
                    if (uiMaxValue > metaInfo.VC)
                    {
                        if (FGC.EO)
                            FGC.MOB(THC.B(246650));
                        bRead = false; break;
                    }
                    // uiMaxValue holds the highest group seen so far, and the check above rejects
                    // any lower group. Groups may repeat but never decrease: 0x0002, 0x0002,
                    // 0x0008 passes, while 0x0008 followed by 0x0002 fails.
                    uiMaxValue = metaInfo.VC;

                    try
                    {
                        // Rejects any group above 0x7FFF and any odd RC, whatever A and C are.
                        if ((metaInfo.VC > 0x7FFF) || ((metaInfo.RC & 1) > 0))
                        {
                            if (FGC.EO)
                                FGC.MOB(THC.B(246743));
                            bRead = false; break;
                        }

                        // With A true, an element counts only when its NC equals its PC; with A
                        // false, every element that reached this point counts.
                        if (A == true)
                        {
                            if (metaInfo.NC == metaInfo.PC)
                            {
                                bRead = true;
                            }
                            else
                            {
                                if (FGC.EO)
                                    FGC.MOB(THC.B(246810));
                                bRead = false;
                                break;
                            }
                        }
                        else
                        {
                            bRead = true;
                        }

                        if (bRead)
                        {
                            // If we can seek backwards, but can't seek forward... no use in seeking backwards.
                            if (this.B.KB(this.B.GB + metaInfo.RC) == false)
                            {
                                bRead = false;
                                break;
                            }

                            // Skip over the value bytes.  We aren't needing them yet.
                            this.B.OB(metaInfo.RC, UDB.Current);
                        }
                    }
                    catch (System.IO.EndOfStreamException Ex)
                    {
                        // Only the calls inside the try are covered, so an EndOfStreamException
                        // thrown by DD at the top of the loop leaves J. Here the exception only
                        // adds a warning: the loop keeps going and bRead stays at the value this
                        // element set.
                        ImageGear.Core.ImGearWarning.D(ImageGear.Core.ImGearErrorCodes.INCOMPLETE_USER_INFO, THC.B(246897));
                        if (FGC.EO)
                            FGC.MOB(Ex.Message, THC.B(246990));
                    }
                }

                // The duplicate flags are applied only after the loop, so they turn a result to
                // false even when every element passed its own checks.
                if (bRead == true && bDuplicateUShortNotFound == true)
                {
                    if (FGC.EO)
                        FGC.MOB(THC.B(247067));
                    bRead = false;
                }

                if (bRead == true && bDuplicateULongNotFound == true)
                {
                    if (FGC.EO)
                        FGC.MOB(THC.B(247164));
                    bRead = false;
                }

                return bRead;
            }

            /// <summary>
            /// Probes three elements with the NC/PC check on and mode C off. The B.GB value taken
            /// beforehand is passed to B.OB with UDB.Begin afterwards, and L feeds the result to CD
            /// as its flag.
            /// </summary>
            private bool K()
            {
                // Group(WORD), Element(WORD), VR(OB), 2BlankWord, OtherCount (UINT)
                long lCurrentOffset = B.GB;
                bool bRead = this.J(true, 3, false);
                long pos = B.OB(lCurrentOffset, UDB.Begin);

                return bRead;
            }

            /// <summary>
            /// Reads at most ten elements into a new DICOM tree. It stops early when CD leaves an
            /// NGC.A or NGC.C status, when an element is outside group 0x0002, or when element
            /// numbers decrease. Once FileMetaInformationGroupLength has been read, its value is
            /// the byte count expected after it, and the loop also ends when B.GB has moved exactly
            /// that far past llMetaInfoBeginning.
            /// </summary>
            private ImageGear.Core.ImGearMetadataTree L()
            {
                bool bFoundGroupLength = K();
                bool bFoundGroupSizes = false;
                int uiGroupSize = 0;
                long llMetaInfoBeginning = 0;
                bool eof = false;
                ushort usPreviousElement = 0;

                // Sanity Checking
                long lPrevOffset = 0;

                ImageGear.Core.ImGearMetadataTree tree = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.DICOM, 6);

                FGC.CGC.BGC metaInfo = new FGC.CGC.BGC(B, D);
                // do until max-tag value.
                //   Start looking for the contiguous option just because they will probably
                // be first when they exist.
                for (int i = 0; i < 10 && eof == false; i++)
                {
                    lPrevOffset = B.GB;
                    metaInfo.CD(bFoundGroupLength);
                    eof = ((metaInfo.MC == NGC.C || metaInfo.MC == NGC.A));
                    if (eof == false)
                    {
                        // The element outside group 0x0002 is not added, because eof skips O
                        // below. B.OB receives minus the distance moved since lPrevOffset,
                        // together with UDB.Current.
                        if (metaInfo.VC != 0x0002)
                        {
                            eof = true;
                            // Has to be a setback to here... and only here.
                            B.OB(-(B.GB - lPrevOffset), UDB.Current);
                        }
                        if (metaInfo.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.FileMetaInformationGroupLength)
                        {
                            bFoundGroupSizes = true;
                            // OC is converted to an int here and later compared for exact equality
                            // with the distance from llMetaInfoBeginning. For example, a value of
                            // 180 ends the loop once B.GB is 180 past that point.
                            uiGroupSize = Convert.ToInt32(metaInfo.OC);
                            llMetaInfoBeginning = B.GB;
                        }
                        else if (metaInfo.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.TransferSyntaxUID)
                        {
                            string xferSyntax = (string)(metaInfo.OC);
                            // The transfer syntax string reaches C.H as soon as it is read, before
                            // O adds the element to the tree.
                            C.H(xferSyntax);
                        }

                        // Sanity Checking.  We are supposed to just be increasing up.
                        if (usPreviousElement > metaInfo.WC)
                        {
                            eof = true;
                        }
                    }

                    // If eof == false do, else we escape this loop.
                    if (eof == false)
                    {
                        // The group-length stop below needs exact equality: if B.GB steps past the
                        // expected end without landing on it, the loop runs on to the ten-element
                        // cap.
                        O(tree, metaInfo);
                        // If we found the Group Length and loaded all of the meta data break.
                        if (bFoundGroupSizes && ((B.GB - llMetaInfoBeginning) == uiGroupSize))
                            break;
                    } // eof has been triggered
                    // This is also updated on an iteration that set eof, but the loop condition
                    // then ends the loop anyway.
                    usPreviousElement = metaInfo.WC;
                } // Loop Around

                return tree;
            }

            /// <summary>
            /// Acts only on group 0x0028. An element whose GB is zero sets HB on the BGC. Later
            /// elements with a nonzero GB, read through the same BGC while HB stays set, copy DB
            /// into D.A, D.B or D.C for Rows, Columns or BitsAllocated. An element with GB zero
            /// never reaches the switch.
            /// </summary>
            private void M(FGC.CGC.BGC A)
            {
                if (A.VC == 0x0028)
                {
                    if (A.GB == 0)
                    {
                        if (A.HB == false)
                        {
                            A.HB = true;
                        }
                    }

                    if ((A.GB != 0) && (A.HB == true))
                    {
                        switch (A.SC)
                        {
                            case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Rows:
                                D.A = A.DB();
                                break;
                            case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.Columns:
                                D.B = A.DB();
                                break;
                            case ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsAllocated:
                                D.C = A.DB();
                                break;
                        }
                    }
                }
            }

            /// <summary>
            /// Takes BitsStored from the given tree, using the first entry when the data is an
            /// array; a missing or non-leaf node leaves 0. More than 8 bits gives OtherWordString
            /// and anything else OtherByteString, so 12 gives OW while 8 or 0 gives OB.
            /// </summary>
            private ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations N(ImageGear.Core.ImGearMetadataTree A)
            {
                int bitsStored = 0;
                ImageGear.Core.ImGearMetadataNode node = A.Children.LookUp((int)ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.BitsStored);
                if (node is ImageGear.Core.ImGearMetadataLeaf)
                {
                    ImageGear.Core.ImGearMetadataLeaf leaf = (ImageGear.Core.ImGearMetadataLeaf)node;
                    if (leaf.Data is System.Array)
                    {
                        bitsStored = Convert.ToInt32(((Array)leaf.Data).GetValue(0));
                    }
                    else
                    {
                        bitsStored = Convert.ToInt32(leaf.Data);
                    }
                }

                if (bitsStored > 8)
                    return ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherWordString;
                return ImageGear.Formats.DICOM.ImGearDICOMValueRepresentations.OtherByteString;
            }

            /// <summary>
            /// Here A is the target tree and B is the element, both shadowing fields. M always runs
            /// first. PixelData and NumberOfFrames with GB zero store Z and BB into E.J and E.K, or
            /// Y into E.M. A leaf is added only when WC is nonzero and the element is not a
            /// sequence or item delimiter.
            /// </summary>
            private void O(ImageGear.Core.ImGearMetadataTree A, FGC.CGC.BGC B)
            {
                M(B);

                if (B.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.PixelData)
                {
                    if ((B.GB == 0))
                    {
                        E.J = B.Z;
                        E.K = B.BB;
                    }
                }

                // Data Set.
                if (B.SC == ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.NumberOfFrames)
                {
                    if (B.GB == 0)
                    {
                        E.M = B.Y;
                    }
                }

                if (B.WC != 0)
                {
                    if ((B.SC != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.SequenceDelimitationItem) &&
                        (B.SC != ImageGear.Formats.DICOM.ImGearDICOMTagsIDs.ItemDelimitationItem))
                    {
                        // When CB is set, TC equals SC and QC equals PC, P is tried on the tree
                        // first, and a true result from P means no new leaf is added.
                        if ((B.CB == true) && (B.TC == B.SC) && (B.QC == B.PC))
                        {
                            // Delete the last tag if it also exists.
                            if (P(A, B.OC, B.PC) == true)
                            {
                                // No reason to go any farther.
                                return;
                            }
                        }

                        // This is a node that we are going to attempt to bind with a new object.
                        //  It never reads again from the file stream.
                        int uiAddReturn = A.Children.Add(new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.DICOM,
                            ((int)B.SC), B.OC, B.PC, R(B.SC)));
                    }
                }
            }
            #endregion PRIVATE_METHODS
        }
    }
}
