/*
 * Property bag of image preprocessing options for OCR. The constructor calls Reset, so a new
 * object and a reset one hold the same defaults. The setters store values as given and check no
 * ranges.
 */
namespace ImageGear.OCR {
	public class ImGearOCRPreprocessingSettings {
		private ImGearOCRDeskewMode _DeskewMode;
		private bool _DespeckleMode;
		private ImGearOCRInvertMode _InversionMode;
		private ImGearOCROrientationMode _OrientationMode;
		private int _ReductionBrightness;
		private int _ReductionThreshold;
		private ImGearOCRResEnhancementMode _ResEnhancementMode;
		private int _SkewAmount;
		private ImGearOCRReductionMode _ReductionMode;
		public ImGearOCRPreprocessingSettings() {
			Reset();
		}
		/// <summary>
		/// Defaults: automatic deskew and inversion; no orientation, reduction, resolution
		/// enhancement or despeckle; brightness 50, threshold 128, skew 0. Every property is set
		/// here.
		/// </summary>
		public void Reset() {
			DeskewMode = ImGearOCRDeskewMode.AUTO;
			DespeckleMode = false;
			InversionMode = ImGearOCRInvertMode.AUTO;
			OrientationMode = ImGearOCROrientationMode.NO;
			ReductionBrightness = 50;
			ReductionThreshold = 128;
			ReductionMode = ImGearOCRReductionMode.NO;
			ResEnhancementMode = ImGearOCRResEnhancementMode.NO;
			SkewAmount = 0;
		}
		public ImGearOCRDeskewMode DeskewMode {
			get {
				return _DeskewMode;
			}
			set {
				_DeskewMode = value;
			}
		}
		public bool DespeckleMode {
			get {
				return _DespeckleMode;
			}
			set {
				_DespeckleMode = value;
			}
		}
		public ImGearOCRInvertMode InversionMode {
			get {
				return _InversionMode;
			}
			set {
				_InversionMode = value;
			}
		}
		public ImGearOCROrientationMode OrientationMode {
			get {
				return _OrientationMode;
			}
			set {
				_OrientationMode = value;
			}
		}
		public int ReductionBrightness {
			get {
				return _ReductionBrightness;
			}
			set {
				_ReductionBrightness = value;
			}
		}
		public int ReductionThreshold {
			get {
				return _ReductionThreshold;
			}
			set {
				_ReductionThreshold = value;
			}
		}
		public ImGearOCRResEnhancementMode ResEnhancementMode {
			get {
				return _ResEnhancementMode;
			}
			set {
				_ResEnhancementMode = value;
			}
		}
		public int SkewAmount {
			get {
				return _SkewAmount;
			}
			set {
				_SkewAmount = value;
			}
		}
		public ImGearOCRReductionMode ReductionMode {
			get {
				return _ReductionMode;
			}
			set {
				_ReductionMode = value;
			}
		}
	}
}
