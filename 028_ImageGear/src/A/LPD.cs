using System;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Vector;

namespace A
{
	/// <summary>
	/// Entry points of the native vector engine, which keeps a vector drawing (entities, layers, views, styles)
	/// behind handles. The engine is absent: the entries are bound to its stand-in (stubs/VectorEngine), whose
	/// library name is a stand-in's too, the real one being unknown. Signatures are taken from the calls.
	/// </summary>
	internal static class LPD
	{
		internal const string Library = "VectorEngine.dll";

		/// <summary>The engine's library locator; its path is set before the engine is started.</summary>
		internal static TBB C = new TBB(Library, null);

		/// <summary>The licence information handed to the native engines. No key is made: it stays empty.</summary>
		internal static string A = "";

		[DllImport(Library, EntryPoint = "vect_AB")]
		internal static extern int AB(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_AD")]
		internal static extern int AD(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_AE")]
		internal static extern int AE(IntPtr a, ref ImGearVectEntities b);
		[DllImport(Library, EntryPoint = "vect_AF")]
		internal static extern int AF(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_AG")]
		internal static extern int AG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_AH")]
		internal static extern int AH(IntPtr a, byte[] b, ref float c);
		[DllImport(Library, EntryPoint = "vect_AO")]
		internal static extern int AO(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_AP")]
		internal static extern int AP(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_AQ")]
		internal static extern int AQ(IntPtr a, int b, ref ImGearVectorVertex c);
		[DllImport(Library, EntryPoint = "vect_AR")]
		internal static extern int AR(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_BB")]
		internal static extern int BB(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_BF")]
		internal static extern int BF(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_BG")]
		internal static extern int BG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_BI")]
		internal static extern int BI(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_BL")]
		internal static extern int BL(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_BN")]
		internal static extern int BN(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_BO")]
		internal static extern int BO(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_BP")]
		internal static extern int BP(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_BQ")]
		internal static extern int BQ(IntPtr a, int b, ref ImGearVectorVertex c);
		[DllImport(Library, EntryPoint = "vect_BR")]
		internal static extern int BR(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_CB")]
		internal static extern int CB(IntPtr a, ref ImGearVectFillPattern b);
		[DllImport(Library, EntryPoint = "vect_CE")]
		internal static extern int CE(IntPtr a, string b);
		[DllImport(Library, EntryPoint = "vect_CF")]
		internal static extern int CF(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_CG")]
		internal static extern int CG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_CL")]
		internal static extern int CL(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(Library, EntryPoint = "vect_CP")]
		internal static extern int CP(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_CQ")]
		internal static extern int CQ(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_CR")]
		internal static extern int CR(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_D")]
		internal static extern int D(ref IntPtr a);
		[DllImport(Library, EntryPoint = "vect_DD")]
		internal static extern int DD(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_DE")]
		internal static extern int DE(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_DG")]
		internal static extern int DG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_DH")]
		internal static extern int DH(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_DM")]
		internal static extern int DM(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_DP")]
		internal static extern int DP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_DQ")]
		internal static extern int DQ(IntPtr a, int b, ref int c);
		[DllImport(Library, EntryPoint = "vect_DR")]
		internal static extern int DR(IntPtr a, ImGearVectorColor[] b);
		[DllImport(Library, EntryPoint = "vect_EF")]
		internal static extern int EF(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_EG")]
		internal static extern int EG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_EH")]
		internal static extern int EH(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_EI")]
		internal static extern int EI(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_EK")]
		internal static extern int EK(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_EL")]
		internal static extern int EL(IntPtr a, int b, ref int c);
		[DllImport(Library, EntryPoint = "vect_EP")]
		internal static extern int EP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_EQ")]
		internal static extern int EQ(IntPtr a, int b, int c);
		[DllImport(Library, EntryPoint = "vect_ER")]
		internal static extern int ER(IntPtr a, ImGearVectorColor[] b);
		[DllImport(Library, EntryPoint = "vect_F")]
		internal static extern int F(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_FG")]
		internal static extern int FG(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_FI")]
		internal static extern int FI(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_FJ")]
		internal static extern int FJ(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_FK")]
		internal static extern int FK(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_FN")]
		internal static extern int FN(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_FO")]
		internal static extern int FO(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_FP")]
		internal static extern int FP(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_FQ")]
		internal static extern int FQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_FR")]
		internal static extern int FR(IntPtr a, int b, int c, ref ImGearVectorPoint3D d);
		[DllImport(Library, EntryPoint = "vect_G")]
		internal static extern int G(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_GF")]
		internal static extern int GF(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_GG")]
		internal static extern int GG(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_GH")]
		internal static extern int GH(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_GI")]
		internal static extern int GI(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_GJ")]
		internal static extern int GJ(IntPtr a, ref int b);
		/// <summary>Gets a page's default colour, the getter beside GM (which sets it).</summary>
		[DllImport(Library, EntryPoint = "vect_FM")]
		internal static extern int FM(IntPtr a, ref ImGearVectorColor b);
		[DllImport(Library, EntryPoint = "vect_GM")]
		internal static extern int GM(IntPtr a, ImGearVectorColor b);
		[DllImport(Library, EntryPoint = "vect_GN")]
		internal static extern int GN(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_GP")]
		internal static extern int GP(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_GQ")]
		internal static extern int GQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_H")]
		internal static extern int H(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_HG")]
		internal static extern int HG(IntPtr a, ref ImGearVectArcCloseType b);
		[DllImport(Library, EntryPoint = "vect_HH")]
		internal static extern int HH(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_HI")]
		internal static extern int HI(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_HJ")]
		internal static extern int HJ(IntPtr a, int b, int c, ref ImGearVectorPoint3DEx d);
		[DllImport(Library, EntryPoint = "vect_HK")]
		internal static extern int HK(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_HL")]
		internal static extern int HL(IntPtr a, int b, ref int c);
		[DllImport(Library, EntryPoint = "vect_HN")]
		internal static extern int HN(IntPtr a, ImGearVectEntities b, string c, ref IntPtr d);
		[DllImport(Library, EntryPoint = "vect_HP")]
		internal static extern int HP(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_HQ")]
		internal static extern int HQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_IG")]
		internal static extern int IG(IntPtr a, ImGearVectArcCloseType b);
		[DllImport(Library, EntryPoint = "vect_IH")]
		internal static extern int IH(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_IN")]
		internal static extern int IN(IntPtr a, string b, int c, ref int d);
		[DllImport(Library, EntryPoint = "vect_IQ")]
		internal static extern int IQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_J")]
		internal static extern int J(IntPtr a, int b, ref float c);
		[DllImport(Library, EntryPoint = "vect_JF")]
		internal static extern int JF(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_JG")]
		internal static extern int JG(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_JK")]
		internal static extern int JK(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_JN")]
		internal static extern int JN(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_JQ")]
		internal static extern int JQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_KE")]
		internal static extern int KE(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_KF")]
		internal static extern int KF(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_KG")]
		internal static extern int KG(IntPtr a, byte[] b);
		[DllImport(Library, EntryPoint = "vect_KI")]
		internal static extern int KI(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_KQ")]
		internal static extern int KQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_LC")]
		internal static extern int LC(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_LG")]
		internal static extern int LG(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_LH")]
		internal static extern int LH(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_LI")]
		internal static extern int LI(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_LK")]
		internal static extern int LK(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_LQ")]
		internal static extern int LQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_ME")]
		internal static extern int ME(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_MG")]
		internal static extern int MG(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_MH")]
		internal static extern int MH(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_MQ")]
		internal static extern int MQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_N")]
		internal static extern int N(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_NC")]
		internal static extern int NC(IntPtr a, int b, ref ImGearVectVertexData c, ref float d);
		[DllImport(Library, EntryPoint = "vect_NF")]
		internal static extern int NF(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(Library, EntryPoint = "vect_NG")]
		internal static extern int NG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_NK")]
		internal static extern int NK(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_NN")]
		internal static extern int NN(IntPtr a, int b, float c, ref int d);
		[DllImport(Library, EntryPoint = "vect_NQ")]
		internal static extern int NQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_O")]
		internal static extern int O(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_OC")]
		internal static extern int OC(IntPtr a, int b, ImGearVectVertexData c, float d);
		[DllImport(Library, EntryPoint = "vect_OG")]
		internal static extern int OG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_ON")]
		internal static extern int ON(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_OQ")]
		internal static extern int OQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_PF")]
		internal static extern int PF(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_PG")]
		internal static extern int PG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_PH")]
		internal static extern int PH(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_PN")]
		internal static extern int PN(IntPtr a, ImGearVectFillPattern b, int c, ref int d);
		[DllImport(Library, EntryPoint = "vect_PQ")]
		internal static extern int PQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_QF")]
		internal static extern int QF(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_QG")]
		internal static extern int QG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_QH")]
		internal static extern int QH(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_QN")]
		internal static extern int QN(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_QP")]
		internal static extern int QP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_QQ")]
		internal static extern int QQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_RC")]
		internal static extern int RC(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_RF")]
		internal static extern int RF(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_RG")]
		internal static extern int RG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_RP")]
		internal static extern int RP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_RQ")]
		internal static extern int RQ(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_SF")]
		internal static extern int SF(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_SG")]
		internal static extern int SG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_SP")]
		internal static extern int SP(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_SQ")]
		internal static extern int SQ(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_TC")]
		internal static extern int TC(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_TF")]
		internal static extern int TF(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_TG")]
		internal static extern int TG(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_TK")]
		internal static extern int TK(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_TO")]
		internal static extern int TO(string a);
		[DllImport(Library, EntryPoint = "vect_TP")]
		internal static extern int TP(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_TQ")]
		internal static extern int TQ(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_UE")]
		internal static extern int UE(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_UF")]
		internal static extern int UF(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_UG")]
		internal static extern int UG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_UJ")]
		internal static extern int UJ(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_UK")]
		internal static extern int UK(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_UQ")]
		internal static extern int UQ(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_VC")]
		internal static extern int VC(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_VE")]
		internal static extern int VE(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_VF")]
		internal static extern int VF(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_VH")]
		internal static extern int VH(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_VJ")]
		internal static extern int VJ(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_VK")]
		internal static extern int VK(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_VL")]
		internal static extern int VL(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_VQ")]
		internal static extern int VQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_WE")]
		internal static extern int WE(IntPtr a, float b, float c, float d, int e);
		[DllImport(Library, EntryPoint = "vect_WF")]
		internal static extern int WF(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_WG")]
		internal static extern int WG(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_WH")]
		internal static extern int WH(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_WJ")]
		internal static extern int WJ(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_WK")]
		internal static extern int WK(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_WL")]
		internal static extern int WL(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_WO")]
		internal static extern int WO(IntPtr a, int b, int c, int d, int e, int f, int g, int h);
		[DllImport(Library, EntryPoint = "vect_WQ")]
		internal static extern int WQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_XE")]
		internal static extern int XE(IntPtr a, float b, float c, float d, int e);
		[DllImport(Library, EntryPoint = "vect_XF")]
		internal static extern int XF(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_XG")]
		internal static extern int XG(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_XL")]
		internal static extern int XL(IntPtr a, ref ImGearVectorMinMax b);
		[DllImport(Library, EntryPoint = "vect_XO")]
		internal static extern int XO(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_XQ")]
		internal static extern int XQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_Y")]
		internal static extern int Y(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_YE")]
		internal static extern int YE(IntPtr a, float b, float c, float d, float e, int f);
		[DllImport(Library, EntryPoint = "vect_YF")]
		internal static extern int YF(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_YG")]
		internal static extern int YG(IntPtr a, ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_YH")]
		internal static extern int YH(IntPtr a, int b, ref ImGearVectorPoint3D c);
		[DllImport(Library, EntryPoint = "vect_YL")]
		internal static extern int YL(IntPtr a, ref ImGearVectorMinMax b);
		[DllImport(Library, EntryPoint = "vect_YN")]
		internal static extern int YN(IntPtr a, string b, int c, int d, int e, ref IntPtr f);
		[DllImport(Library, EntryPoint = "vect_YO")]
		internal static extern int YO(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_YQ")]
		internal static extern int YQ(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_ZE")]
		internal static extern int ZE(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_ZF")]
		internal static extern int ZF(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_ZJ")]
		internal static extern int ZJ(IntPtr a, int b, int c);
		[DllImport(Library, EntryPoint = "vect_ZO")]
		internal static extern int ZO(IntPtr a, ref ImGearVectorColorEx b);


		// entries the vector object classes call through global::A.LPD
		[DllImport(Library, EntryPoint = "vect_AC")]
		internal static extern int AC(IntPtr a, int b, ref float c);
		[DllImport(Library, EntryPoint = "vect_AM")]
		internal static extern int AM(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_BC")]
		internal static extern int BC(IntPtr a, int b, float c);
		[DllImport(Library, EntryPoint = "vect_BE")]
		internal static extern int BE(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_BM")]
		internal static extern int BM(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_CC")]
		internal static extern int CC(IntPtr a, int b, ref ImGearVectorColorEx c);
		[DllImport(Library, EntryPoint = "vect_CM")]
		internal static extern int CM(IntPtr a, byte[] b);
		[DllImport(Library, EntryPoint = "vect_DC")]
		internal static extern int DC(IntPtr a, int b, ImGearVectorColorEx c);
		[DllImport(Library, EntryPoint = "vect_DF")]
		internal static extern int DF(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_EB")]
		internal static extern int EB(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_EC")]
		internal static extern int EC(IntPtr a, ref ImGearVectorPoint3D b, ref ImGearVectorPoint3D c, ref int d);
		[DllImport(Library, EntryPoint = "vect_EE")]
		internal static extern int EE(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_EM")]
		internal static extern int EM(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_FB")]
		internal static extern int FB(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_FC")]
		internal static extern int FC(IntPtr a, ImGearVectorPoint3D b, ImGearVectorPoint3D c, int d);
		[DllImport(Library, EntryPoint = "vect_FE")]
		internal static extern int FE(IntPtr a, ref ImGearVectorMinMax b);
		[DllImport(Library, EntryPoint = "vect_FF")]
		internal static extern int FF(IntPtr a, IntPtr b, ref int c);
		[DllImport(Library, EntryPoint = "vect_GB")]
		internal static extern int GB(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_GC")]
		internal static extern int GC(IntPtr a, ref ImGearVectorPoint3D b, ref ImGearVectorPoint3D c, ref float d, ref int e);
		[DllImport(Library, EntryPoint = "vect_GE")]
		internal static extern int GE(IntPtr a, IntPtr b);
		[DllImport(Library, EntryPoint = "vect_HB")]
		internal static extern int HB(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_HC")]
		internal static extern int HC(IntPtr a, ImGearVectorPoint3D b, ImGearVectorPoint3D c, float d, int e);
		[DllImport(Library, EntryPoint = "vect_HE")]
		internal static extern int HE(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_HF")]
		internal static extern int HF(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_HM")]
		internal static extern int HM(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_HR")]
		internal static extern int HR(IntPtr a, float b, float c, float d, float e, int f);
		[DllImport(Library, EntryPoint = "vect_I")]
		internal static extern int I(IntPtr a, int b, float c);
		[DllImport(Library, EntryPoint = "vect_IB")]
		internal static extern int IB(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_IC")]
		internal static extern int IC(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_IE")]
		internal static extern int IE(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_IF")]
		internal static extern int IF(IntPtr a, string b);
		[DllImport(Library, EntryPoint = "vect_IM")]
		internal static extern int IM(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_IP")]
		internal static extern int IP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_JB")]
		internal static extern int JB(IntPtr a, ref ImGearVectorPoint2D b);
		[DllImport(Library, EntryPoint = "vect_JE")]
		internal static extern int JE(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_JM")]
		internal static extern int JM(IntPtr a, float b, float c, float d);
		[DllImport(Library, EntryPoint = "vect_JP")]
		internal static extern int JP(IntPtr a, ref ImGearVectorColorEx b);
		[DllImport(Library, EntryPoint = "vect_K")]
		internal static extern int K(IntPtr a, int b, float c);
		[DllImport(Library, EntryPoint = "vect_KB")]
		internal static extern int KB(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_KM")]
		internal static extern int KM(IntPtr a, float b, float c, float d);
		[DllImport(Library, EntryPoint = "vect_KP")]
		internal static extern int KP(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_L")]
		internal static extern int L(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_LB")]
		internal static extern int LB(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_LE")]
		internal static extern int LE(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_LP")]
		internal static extern int LP(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_M")]
		internal static extern int M(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_MB")]
		internal static extern int MB(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_MC")]
		internal static extern int MC(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_MM")]
		internal static extern int MM(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_MP")]
		internal static extern int MP(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_NB")]
		internal static extern int NB(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_NM")]
		internal static extern int NM(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_OB")]
		internal static extern int OB(IntPtr a, ref IntPtr b);
		[DllImport(Library, EntryPoint = "vect_OM")]
		internal static extern int OM(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_P")]
		internal static extern int P(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_PB")]
		internal static extern int PB(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_PE")]
		internal static extern int PE(IntPtr a, ImGearVectAttrib b);
		[DllImport(Library, EntryPoint = "vect_PM")]
		internal static extern int PM(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_QB")]
		internal static extern int QB(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_QM")]
		internal static extern int QM(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_R")]
		internal static extern int R(IntPtr a, int b, ref IntPtr c);
		[DllImport(Library, EntryPoint = "vect_RB")]
		internal static extern int RB(IntPtr a, ref ImGearVectGradientType b);
		[DllImport(Library, EntryPoint = "vect_RM")]
		internal static extern int RM(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_S")]
		internal static extern int S(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_SB")]
		internal static extern int SB(IntPtr a, byte[] b, int c);
		[DllImport(Library, EntryPoint = "vect_SC")]
		internal static extern int SC(IntPtr a, string b);
		[DllImport(Library, EntryPoint = "vect_SM")]
		internal static extern int SM(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_T")]
		internal static extern int T(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_TB")]
		internal static extern int TB(IntPtr a, ref int b);
		[DllImport(Library, EntryPoint = "vect_TM")]
		internal static extern int TM(IntPtr a, ref ImGearVectorPoint3D b);
		[DllImport(Library, EntryPoint = "vect_UB")]
		internal static extern int UB(IntPtr a, ref ImGearVectGradientSpreadMethod b);
		[DllImport(Library, EntryPoint = "vect_UC")]
		internal static extern int UC(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_UM")]
		internal static extern int UM(IntPtr a);
		[DllImport(Library, EntryPoint = "vect_UP")]
		internal static extern int UP(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_V")]
		internal static extern int V(IntPtr a, float b, float c, float d, float e);
		[DllImport(Library, EntryPoint = "vect_VB")]
		internal static extern int VB(IntPtr a, ImGearVectGradientSpreadMethod b);
		[DllImport(Library, EntryPoint = "vect_VM")]
		internal static extern int VM(IntPtr a, out ImGearVectCullFace b);
		[DllImport(Library, EntryPoint = "vect_WB")]
		internal static extern int WB(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_WM")]
		internal static extern int WM(IntPtr a, ImGearVectCullFace b);
		[DllImport(Library, EntryPoint = "vect_X")]
		internal static extern int X(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_XB")]
		internal static extern int XB(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_XM")]
		internal static extern int XM(IntPtr a, out float b);
		[DllImport(Library, EntryPoint = "vect_YB")]
		internal static extern int YB(IntPtr a, float b, ImGearVectorColorEx c);
		[DllImport(Library, EntryPoint = "vect_YM")]
		internal static extern int YM(IntPtr a, float b);
		[DllImport(Library, EntryPoint = "vect_Z")]
		internal static extern int Z(IntPtr a, float[] b);
		[DllImport(Library, EntryPoint = "vect_ZB")]
		internal static extern int ZB(IntPtr a, int b);
		[DllImport(Library, EntryPoint = "vect_ZL")]
		internal static extern int ZL(IntPtr a, ref float b);
		[DllImport(Library, EntryPoint = "vect_ZM")]
		internal static extern int ZM(IntPtr a, float[] b, int c, int[] d);
		[DllImport(Library, EntryPoint = "vect_ZP")]
		internal static extern int ZP(IntPtr a, IntPtr b);
	}
}
