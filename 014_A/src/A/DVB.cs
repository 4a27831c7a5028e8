namespace A
{
	/// <summary>
	/// Cursor (CUR) format. Every operation delegates to a fresh UWB, so no state is kept between calls.
	/// </summary>
	class DVB : LY
	{
		public DVB()
		{
			IQ();
		}
		public override XY GQ(ImageGear.Core.ImGearRasterPage A, BY B, ImageGear.Formats.ImGearCompressions C, ImageGear.Formats.ImGearSaveOptions D, bool E)
		{
			return new UWB().GQ(A, B, C, D, E);
		}
		private void IQ()
		{
			A = ImageGear.Formats.ImGearFormats.CUR;
			B = GFC.B(2008);
			C = GFC.B(2015);
			D = GFC.B(2044);
		}
		public override BY PP() { return null; }
		public override int WO(VDB A, BY B) { return ((HY)new UWB()).WO(A, B); }

		public override KY CQ(VDB A, bool B, BY C) { return new UWB().CQ(A, B, C); }

		public override bool JP(VDB A)
		{
			UWB u = new UWB();
			// Detection and saving both use the UWB.NWB.Cursor variant, so loaded files match the ones
			// this class writes.
			return (u.TDB(A, UWB.NWB.Cursor));
		}

		public override IY RP(VDB A, int B, bool C, BY D)
		{
			return new UWB().RP(A, B, C, D);
		}
		public override void IP(VDB A, VDB B, ImageGear.Core.ImGearMetadataHead C, int D)
		{
			((HY)new UWB()).IP(A, B, C, D);
		}
		public override void EQ(ImageGear.Core.ImGearRasterPage A, VDB B, int C, ImageGear.Formats.ImGearCompressions D, 
													ImageGear.Formats.ImGearSavingModes E, 
													ImageGear.Formats.ImGearSaveOptions F, BY G)
		{
			UWB u = new UWB();
			u.QDB(A, B, D, G, UWB.NWB.Cursor, F);
		}
		public override void TP(ImageGear.Core.ImGearRasterPage A, VDB B, IY C)
		{
			new UWB().TP(A, B, C);
		}
		public override ImageGear.Core.ImGearRasterPage UP(IY A)
		{
			return new UWB().UP(A);
		}
	};
}
