namespace ImageGear.ART
{
	/// <summary>
	/// The kind of data service a mark's data belongs to (see ImGearARTMark.getDataServicesClass).
	/// </summary>
	internal enum DataServicesClass
	{
		Unknown,
		EllipseMarkDataService,
		AudioMarkDataService,
		ButtonMarkDataService,
		ProtractorMarkDataService,
		PolygonMarkDataService,
		RectangleMarkDataService,
		TextMarkDataService,
		PolylineMarkDataService,
		EncryptionMarkDataService,
		LineMarkDataService,
		HotspotMarkDataService,
		RichTextMarkDataService,
		ImageMarkDataService,
		RulerMarkDataService,
		PointMarkDataService,
		CurveMarkDataService,
		PolyRulerMarkDataService,
		PopupTextMarkDataService,
		StandardCustomMarkDataService
	}
}
