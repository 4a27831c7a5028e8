#!/bin/bash
# Makes DICOMDictionary.tsv, the main record array of the DICOM data dictionary (PS3.6 data elements: tag, value
# representation, value multiplicity, keyword) that A.DICOMDataDictionary reads, from the standard dictionary the
# Debian package libdcmtk17 ships (apt-get install libdcmtk17). Run from this folder: bash make-dicom-dictionary.sh
# Kept: the PS3.6 elements (current and retired) with a single tag. Left out: the repeating groups and element
# ranges (5000-50FF, 6000-60FF, 7F00-7FFF, 0020,31xx, private and generic group lengths): the codec's
# ImGearDICOMMetadataDictionary generates those itself. Output lines: tag (8 hex digits), VR, maximum number of
# values (0 for n), keyword. Where the standard allows several VRs the first one the codec reads is taken
# (xs US, ox/px/lt OW, up UL); VRs the codec has no type for stay as written and read as Unknown.
set -euo pipefail
src=${1:-/usr/share/libdcmtk17/dicom.dic}
{
  echo "# DICOM data dictionary (PS3.6) made by make-dicom-dictionary.sh from $(basename "$src") of libdcmtk17 (Copyright (C) 1994-2022, OFFIS e.V., BSD licence)"
  echo "# tag	VR	max VM	keyword"
  awk -F'\t' '
    /^#/ || NF < 5 { next }
    $5 !~ /^DICOM(\/retired)?$/ { next }
    $1 ~ /-|x/ { next }
    {
      tag = $1; gsub(/[(),]/, "", tag)
      vr = $2
      if (vr == "xs") vr = "US"; else if (vr == "ox" || vr == "px" || vr == "lt") vr = "OW"; else if (vr == "up") vr = "UL"
      vm = $4; if (vm ~ /n$/) vm = 0; else { sub(/.*-/, "", vm); vm = vm + 0 }
      name = $3; sub(/^RETIRED_/, "", name)
      printf "%s\t%s\t%d\t%s\n", toupper(tag), vr, vm, name
    }' "$src" | LC_ALL=C sort
} > DICOMDictionary.tsv
