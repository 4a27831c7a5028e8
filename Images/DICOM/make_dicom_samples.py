#!/usr/bin/env python3
"""Writes the small DICOM sample inputs of 013_MedicalAndDicomWPF (made for the purpose, no real patient):

  Images/ct00001.dcm        one CT slice of a round phantom, 128 x 128, 16-bit (12 stored), HU = stored - 1024
  Images/DICOM/brain/*.dcm  a series of 8 axial MR slices of an ellipsoid "head", 64 x 64, 16-bit (12 stored),
                            one study, one series, one frame of reference, 4 mm apart (what the MPR view stacks)

Each file is DICOM Part 10: 128-byte preamble, "DICM", file meta group (0002) and the data set, all in explicit VR
little endian (1.2.840.10008.1.2.1). UIDs are 2.25 UIDs made from fixed names, so every run writes the same bytes.
Run from anywhere:  python3 Images/DICOM/make_dicom_samples.py
"""
import math
import os
import struct
import uuid

HERE = os.path.dirname(os.path.abspath(__file__))
IMAGES = os.path.dirname(HERE)

EXPLICIT_VR_LITTLE_ENDIAN = "1.2.840.10008.1.2.1"
CT_IMAGE_STORAGE = "1.2.840.10008.5.1.4.1.1.2"
MR_IMAGE_STORAGE = "1.2.840.10008.5.1.4.1.1.4"
IMPLEMENTATION_CLASS_UID = "2.25.%d" % uuid.uuid5(uuid.NAMESPACE_URL, "graphics-media/dicom-samples").int

# VRs written with 2 reserved bytes and a 4-byte length
LONG_VRS = {"OB", "OW", "OF", "SQ", "UT", "UN"}


def uid(name):
    return "2.25.%d" % uuid.uuid5(uuid.NAMESPACE_URL, "graphics-media/dicom-samples/" + name).int


def pad(vr, value):
    if isinstance(value, bytes):
        raw = value
    else:
        raw = value.encode("ascii")
    if len(raw) % 2:
        raw += b"\0" if vr in ("UI", "OB") else b" "
    return raw


def element(group, elem, vr, value):
    if vr == "US":
        raw = b"".join(struct.pack("<H", v) for v in (value if isinstance(value, (list, tuple)) else [value]))
    elif vr == "UL":
        raw = struct.pack("<I", value)
    else:
        raw = pad(vr, value)
    head = struct.pack("<HH", group, elem) + vr.encode("ascii")
    if vr in LONG_VRS:
        return head + b"\0\0" + struct.pack("<I", len(raw)) + raw
    return head + struct.pack("<H", len(raw)) + raw


def ds(x):
    """Decimal string: at most 16 characters."""
    s = ("%.6f" % x).rstrip("0").rstrip(".")
    return s if s not in ("", "-0") else "0"


def write(path, sop_class, sop_instance, tags, pixels16):
    meta = b"".join([
        element(0x0002, 0x0001, "OB", b"\x00\x01"),
        element(0x0002, 0x0002, "UI", sop_class),
        element(0x0002, 0x0003, "UI", sop_instance),
        element(0x0002, 0x0010, "UI", EXPLICIT_VR_LITTLE_ENDIAN),
        element(0x0002, 0x0012, "UI", IMPLEMENTATION_CLASS_UID),
        element(0x0002, 0x0013, "SH", "GM_SAMPLES_1"),
    ])
    body = [element(0x0008, 0x0016, "UI", sop_class), element(0x0008, 0x0018, "UI", sop_instance)]
    body += [element(g, e, vr, v) for (g, e, vr, v) in tags]
    body.append(element(0x7FE0, 0x0010, "OW", struct.pack("<%dH" % len(pixels16), *pixels16)))
    # elements in ascending tag order
    body.sort(key=lambda b: struct.unpack("<HH", b[:4]))
    with open(path, "wb") as f:
        f.write(b"\0" * 128 + b"DICM")
        f.write(element(0x0002, 0x0000, "UL", len(meta)))
        f.write(meta)
        f.write(b"".join(body))


def common_tags(study, series, frame, modality, description, number, rows, cols, spacing, thickness, position,
                center, width, intercept, slope, image_type):
    return [
        (0x0008, 0x0008, "CS", image_type),
        (0x0008, 0x0020, "DA", "20260101"),
        (0x0008, 0x0030, "TM", "120000"),
        (0x0008, 0x0050, "SH", ""),
        (0x0008, 0x0060, "CS", modality),
        (0x0008, 0x0070, "LO", "Sample generator"),
        (0x0008, 0x0090, "PN", ""),
        (0x0008, 0x103E, "LO", description),
        (0x0010, 0x0010, "PN", "Sample^Phantom"),
        (0x0010, 0x0020, "LO", "GM-0001"),
        (0x0010, 0x0030, "DA", ""),
        (0x0010, 0x0040, "CS", "O"),
        (0x0018, 0x0050, "DS", ds(thickness)),
        (0x0020, 0x000D, "UI", study),
        (0x0020, 0x000E, "UI", series),
        (0x0020, 0x0010, "SH", "1"),
        (0x0020, 0x0011, "IS", "1"),
        (0x0020, 0x0013, "IS", str(number)),
        (0x0020, 0x0032, "DS", "\\".join(ds(v) for v in position)),
        (0x0020, 0x0037, "DS", "1\\0\\0\\0\\1\\0"),
        (0x0020, 0x0052, "UI", frame),
        (0x0020, 0x1041, "DS", ds(position[2])),
        (0x0028, 0x0002, "US", 1),
        (0x0028, 0x0004, "CS", "MONOCHROME2"),
        (0x0028, 0x0010, "US", rows),
        (0x0028, 0x0011, "US", cols),
        (0x0028, 0x0030, "DS", ds(spacing) + "\\" + ds(spacing)),
        (0x0028, 0x0100, "US", 16),
        (0x0028, 0x0101, "US", 12),
        (0x0028, 0x0102, "US", 11),
        (0x0028, 0x0103, "US", 0),
        (0x0028, 0x1050, "DS", ds(center)),
        (0x0028, 0x1051, "DS", ds(width)),
    ] + ([] if intercept is None else [     # the MR image has no modality LUT (rescale) module
        (0x0028, 0x1052, "DS", ds(intercept)),
        (0x0028, 0x1053, "DS", ds(slope)),
    ])


def ct_slice():
    n = 128
    pixels = []
    for y in range(n):
        for x in range(n):
            r = math.hypot(x - 63.5, y - 63.5)
            hu = -1000                      # air
            if r < 56:
                hu = 700 if r >= 50 else 40  # bone ring, soft tissue inside
                if math.hypot(x - 80, y - 50) < 8:
                    hu = 120                 # a brighter round insert
                if math.hypot(x - 45, y - 75) < 6:
                    hu = -100                # a fat-like insert
            pixels.append(hu + 1024)
    study, series, frame = uid("ct/study"), uid("ct/series"), uid("ct/frame")
    tags = common_tags(study, series, frame, "CT", "Round phantom", 1, n, n, 1.5, 3.0, (-96.0, -96.0, 0.0),
                       40, 400, -1024, 1, "ORIGINAL\\PRIMARY\\AXIAL")
    write(os.path.join(IMAGES, "ct00001.dcm"), CT_IMAGE_STORAGE, uid("ct/image/1"), tags, pixels)


def brain_series(count=8):
    n = 64
    study, series, frame = uid("mr/study"), uid("mr/series"), uid("mr/frame")
    out = os.path.join(HERE, "brain")
    os.makedirs(out, exist_ok=True)
    for i in range(count):
        z = (i - (count - 1) / 2.0) / (count / 2.0)  # -0.875 .. 0.875 through the ellipsoid
        scale = math.sqrt(max(0.0, 1.0 - z * z))
        pixels = []
        for y in range(n):
            for x in range(n):
                dx, dy = (x - 31.5) / 26.0, (y - 31.5) / 30.0
                d = math.hypot(dx, dy) / scale if scale > 0 else 2.0
                v = 0
                if d < 1.0:
                    v = 2200 if d > 0.88 else 1300        # bright rim, grey inside
                    if abs(x - 31.5) < 2 and d < 0.85:
                        v = 600                           # dark midline
                    if math.hypot(x - 31.5, y - 26 + 6 * z) < 5 * scale:
                        v = 3000                          # a bright spot that moves from slice to slice
                pixels.append(v)
        number = i + 1
        tags = common_tags(study, series, frame, "MR", "Axial ellipsoid", number, n, n, 3.5, 4.0,
                           (-112.0, -112.0, -14.0 + 4.0 * i), 1500, 3000, None, None, "ORIGINAL\\PRIMARY\\OTHER")
        write(os.path.join(out, "mr%05d.dcm" % number), MR_IMAGE_STORAGE, uid("mr/image/%d" % number), tags, pixels)


if __name__ == "__main__":
    ct_slice()
    brain_series()
