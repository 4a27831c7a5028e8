/*
 * Extends the page class SPC with operations that forward to native page functions through the
 * handle S. Each native call is followed by ER(false), and any exception goes to DR. The drawing
 * methods turn managed rectangles into native ImGearRect values before the call. The save and
 * PostScript paths build a temporary EPC document, copy this page into it and delegate to it. GPC
 * converts between orientation modes and rotation values, HPC holds and parses the formatting of a
 * text run, and IPC with its subclasses wraps an annotation, marks it on construction and tracks
 * which of its properties changed.
 */
using System;
using System.Runtime.InteropServices;
using ImageGear.Core;
using ImageGear.Formats.PDF;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing;

namespace A{internal partial class SPC:ImGearPDFObject{
/// <summary>
/// Draws through WFB. Both rectangles are copied into native form with Left and Top from the
/// rectangle but Right and Bottom holding its width and height, so a frame at (10,20) sized 100 by
/// 50 is passed as 10, 20, 100, 50. Native errors surface through ER(false), and any exception is
/// handed to DR instead of propagating.
/// </summary>
public void VFB(IImGearRectangle frame,IImGearRectangle update,uint flags,IntPtr deviceContext,IntPtr handle,uint options,byte red,byte green,byte blue,bool useBackground,ImGearPDFPageDrawMode drawMode,uint extra,ImGearPDFSmoothFlags smoothFlags){ImGearRectangle frameRect=new ImGearRectangle(frame);ImGearRectangle updateRect=new ImGearRectangle(update);ImGearRect nativeFrame=default(ImGearRect);ImGearRect nativeUpdate=default(ImGearRect);try{int width=frameRect.Width;int height=frameRect.Height;nativeFrame.Left=(IntPtr)frameRect.Left;nativeFrame.Top=(IntPtr)frameRect.Top;nativeFrame.Right=(IntPtr)width;nativeFrame.Bottom=(IntPtr)height;width=updateRect.Width;height=updateRect.Height;nativeUpdate.Left=(IntPtr)updateRect.Left;nativeUpdate.Top=(IntPtr)updateRect.Top;nativeUpdate.Right=(IntPtr)width;nativeUpdate.Bottom=(IntPtr)height;WFB(S,ref nativeFrame,ref nativeUpdate,flags,deviceContext,handle,IntPtr.Zero,options,red,green,blue,useBackground,(uint)drawMode,extra,(uint)smoothFlags);ER(false);}catch(Exception ex){DR(ex);}}
/// <summary>
/// Converts the rectangles as VFB does but renders into the given byte buffer. An empty crop
/// selects YFB, which takes no crop. Otherwise the crop is converted the same way, with width and
/// height in the Right and Bottom slots, and ZFB is called with it.
/// </summary>
public void XFB(IImGearRectangle frame,IImGearRectangle update,IImGearRectangle crop,uint flags,IntPtr handle,byte[]buffer,int bufferSize,uint options,byte red,byte green,byte blue,bool useBackground,ImGearPDFPageDrawMode drawMode,uint extra){ImGearRectangle frameRect=new ImGearRectangle(frame);ImGearRectangle updateRect=new ImGearRectangle(update);ImGearRect nativeFrame=default(ImGearRect);ImGearRect nativeUpdate=default(ImGearRect);try{int width=frameRect.Width;int height=frameRect.Height;nativeFrame.Left=(IntPtr)frameRect.Left;nativeFrame.Top=(IntPtr)frameRect.Top;nativeFrame.Right=(IntPtr)width;nativeFrame.Bottom=(IntPtr)height;width=updateRect.Width;height=updateRect.Height;nativeUpdate.Left=(IntPtr)updateRect.Left;nativeUpdate.Top=(IntPtr)updateRect.Top;nativeUpdate.Right=(IntPtr)width;nativeUpdate.Bottom=(IntPtr)height;if(crop.IsEmpty()){YFB(S,ref nativeFrame,ref nativeUpdate,flags,handle,buffer,bufferSize,IntPtr.Zero,options,red,green,blue,useBackground,(uint)drawMode,extra);ER(false);}else{ImGearRect nativeCrop=default(ImGearRect);nativeCrop.Left=(IntPtr)crop.Left;nativeCrop.Top=(IntPtr)crop.Top;nativeCrop.Right=(IntPtr)crop.Width;nativeCrop.Bottom=(IntPtr)crop.Height;ZFB(S,ref nativeFrame,ref nativeUpdate,ref nativeCrop,flags,handle,buffer,bufferSize,IntPtr.Zero,options,red,green,blue,useBackground,(uint)drawMode,extra);ER(false);}}catch(Exception ex){DR(ex);}}
/// <summary>
/// The matrix is created before BGB fills it, so the caller gets an object back even when the
/// native call fails and DR has handled the exception.
/// </summary>
public ImGearPDFFixedMatrix AGB(){ImGearPDFFixedMatrix matrix=new ImGearPDFFixedMatrix();try{BGB(S,matrix);ER(false);}catch(Exception ex){DR(ex);}return matrix;}
/// <summary>
/// Same pattern as AGB, with DGB filling the matrix.
/// </summary>
public ImGearPDFFixedMatrix CGB(){ImGearPDFFixedMatrix matrix=new ImGearPDFFixedMatrix();try{DGB(S,matrix);ER(false);}catch(Exception ex){DR(ex);}return matrix;}
public void EGB(){try{FGB(S);ER(false);}catch(Exception ex){DR(ex);}}
/// <summary>
/// A zero handle from HGB yields null rather than a wrapper, so callers must check for null.
/// </summary>
public ImGearPDEContent GGB(){ImGearPDEContent content=null;try{IntPtr handle=HGB(S);ER(false);if(handle!=IntPtr.Zero){content=new ImGearPDEContent(handle);}}catch(Exception ex){DR(ex);}return content;}
/// <summary>
/// Returns false when the native call throws, because the default is kept.
/// </summary>
public bool IGB(){bool result=false;try{result=JGB(S);ER(false);}catch(Exception ex){DR(ex);}return result;}
public void KGB(){try{LGB(S);ER(false);}catch(Exception ex){DR(ex);}}
/// <summary>
/// The handle is filled through a ref argument and wrapped as returned. If an exception occurs
/// before wrapping, null is returned.
/// </summary>
public ImGearPDFBasDict MGB(){ImGearPDFBasDict dictionary=null;try{IntPtr handle=IntPtr.Zero;NGB(S,ref handle);ER(false);dictionary=new ImGearPDFBasDict(handle);}catch(Exception ex){DR(ex);}return dictionary;}
/// <summary>
/// Saves through a one-page EPC document. A 612 by 792 page is added at position -1 and disposed at
/// once, then KY copies LAB and KAB into slot 0, and the document's own EZ does the work before the
/// using block disposes it. When bit 4 of the flags is set, OY runs first, and the finally block
/// passes LAB.QY(KAB) to OGB even if saving throws.
/// </summary>
public void EZ(ImGearPDFSaveFlags flags,int start,int count,VDB callback){try{if(((int)flags&4)>0){OY();}ImGearRectangle pageRect=new ImGearRectangle(612,792);using(EPC document=EPC.TE()){document.SX(-1,pageRect).Dispose();document.KY(0,LAB,KAB,1,true);document.EZ(flags,start,count,callback);}}finally{if(((int)flags&4)>0){OGB(LAB.QY(KAB));}}}
public void OGB(IntPtr pageHandle){try{PGB(S,pageHandle);ER(false);}catch(Exception ex){DR(ex);}}
/// <summary>
/// Uses the same temporary-document path as EZ but ends in the document's LZ, with no flag handling
/// before or after.
/// </summary>
public void LZ(ImGearPSType type,ImGearPSLevel level,ImGearPDFTextEncoding encoding,VDB callback){ImGearRectangle pageRect=new ImGearRectangle(612,792);using(EPC document=EPC.TE()){document.SX(-1,pageRect).Dispose();document.KY(0,LAB,KAB,1,true);document.LZ(type,level,encoding,callback);}}
public void QGB(){try{RGB(S);ER(false);}catch(Exception ex){DR(ex);}}
/// <summary>
/// A subtracts two rotations and wraps a negative result by adding 360 once, treating the enum's
/// integer values as degrees. For values 90 and 270 the difference -180 becomes 180.
/// </summary>
private class GPC{public static TQC A(TQC first,TQC second){int difference=(int)first-(int)second;if(difference<0){difference+=360;}return (TQC)difference;}
/// <summary>
/// Rotates the point by the rotation angle with a 2D rotation matrix and truncates each sum to int.
/// It then adds an offset: TQC.B adds bounds.Right horizontally, TQC.C adds Right and Top, TQC.D
/// adds Top, and TQC.A adds nothing.
/// </summary>
public static ImGearPDFFixedPoint B(ImGearPDFFixedPoint point,TQC rotation,ImGearPDFFixedRect bounds){ImGearPDFFixedPoint result=new ImGearPDFFixedPoint();double angle=((int)rotation*3.14159265359)/180.0;double m11=Math.Cos(angle);double m21=Math.Sin(angle);double m12=-Math.Sin(angle);double m22=Math.Cos(angle);int offsetH=0;int offsetV=0;switch(rotation){case TQC.B:offsetH=bounds.Right;break;case TQC.C:offsetH=bounds.Right;offsetV=bounds.Top;break;case TQC.D:offsetV=bounds.Top;break;}result.H=(int)(m11*point.H+m12*point.V)+offsetH;result.V=(int)(m21*point.H+m22*point.V)+offsetV;return result;}
/// <summary>
/// Maps an orientation mode to a rotation. TOP_LEFT, and any mode not listed, gives TQC.A, and
/// BOTTOM_RIGHT gives TQC.C. The alternate flag swaps whether RIGHT_TOP and LEFT_BOTTOM become
/// TQC.B or TQC.D.
/// </summary>
public static TQC C(ImGearOrientationModes mode,bool alternate){TQC rotation=TQC.A;switch(mode){case ImGearOrientationModes.TOP_LEFT:rotation=TQC.A;break;case ImGearOrientationModes.BOTTOM_RIGHT:rotation=TQC.C;break;case ImGearOrientationModes.RIGHT_TOP:if(alternate){rotation=TQC.B;}else{rotation=TQC.D;}break;case ImGearOrientationModes.LEFT_BOTTOM:if(alternate){rotation=TQC.D;}else{rotation=TQC.B;}break;}return rotation;}
public static TQC C(int mode,bool alternate){return C((ImGearOrientationModes)mode,alternate);}
/// <summary>
/// Inverse of C for the four modes C handles, when called with the same alternate value:
/// C(RIGHT_TOP, true) is TQC.B, and D(TQC.B, true) is RIGHT_TOP. Modes that C folds into TQC.A come
/// back as TOP_LEFT.
/// </summary>
public static ImGearOrientationModes D(TQC rotation,bool alternate){ImGearOrientationModes mode=ImGearOrientationModes.TOP_LEFT;switch(rotation){case TQC.A:mode=ImGearOrientationModes.TOP_LEFT;break;case TQC.B:if(alternate){mode=ImGearOrientationModes.RIGHT_TOP;}else{mode=ImGearOrientationModes.LEFT_BOTTOM;}break;case TQC.C:mode=ImGearOrientationModes.BOTTOM_RIGHT;break;case TQC.D:if(alternate){mode=ImGearOrientationModes.LEFT_BOTTOM;}else{mode=ImGearOrientationModes.RIGHT_TOP;}break;}return mode;}
public static ImGearOrientationModes D(int rotation,bool alternate){return D((TQC)rotation,alternate);}}
/// <summary>
/// HPC holds a text run A with font B, color C, alignment D and offset E. B and C start as fresh
/// objects, so the constructors and the parser can write into them directly.
/// </summary>
private class HPC{public string A;public ImageGear.ART.XML.ImGearARTXMLfont B=new ImageGear.ART.XML.ImGearARTXMLfont();public ImageGear.ART.XML.ImGearARTXMLrgb C=new ImageGear.ART.XML.ImGearARTXMLrgb();public System.Windows.Forms.HorizontalAlignment D;public int E;
/// <summary>
/// K and M pass a font name to native converters that write the result into the given
/// StringBuilder. J and L call them with a 256-character buffer.
/// </summary>
[DllImport("igPDFnu.dll",EntryPoint="CPDFFontNameConverter_FromDict",CallingConvention=CallingConvention.Cdecl)]
static extern void K([MarshalAs(UnmanagedType.LPStr)]string name,[MarshalAs(UnmanagedType.LPStr)]StringBuilder result);
[DllImport("igPDFnu.dll",EntryPoint="CPDFFontNameConverter_ToDict",CallingConvention=CallingConvention.Cdecl)]
static extern void M([MarshalAs(UnmanagedType.LPStr)]string name,[MarshalAs(UnmanagedType.LPStr)]StringBuilder result);
/// <summary>
/// Default formatting is the font named by CVC.B(32894) at size 11 with no style bits. Color and
/// alignment keep their defaults.
/// </summary>
public HPC(string text){A=text;B.Name=CVC.B(32894);B.Size=11.0f;B.Style=0;}
/// <summary>
/// Stores the given font and color objects themselves, so later changes through this HPC affect the
/// caller's objects.
/// </summary>
public HPC(string text,ImageGear.ART.XML.ImGearARTXMLfont font,ImageGear.ART.XML.ImGearARTXMLrgb color){A=text;B=font;C=color;}
/// <summary>
/// Copies the font name, size, style bits and color channels from a System.Drawing font and color
/// into the existing B and C.
/// </summary>
public HPC(string text,Font font,Color color,HorizontalAlignment alignment,int offset){A=text;B.Name=font.Name;B.Size=font.Size;B.Style=(int)font.Style;C.Red=color.R;C.Green=color.G;C.Blue=color.B;D=alignment;E=offset;}
/// <summary>
/// True when the run needs more than default placement, meaning any alignment other than Left or a
/// nonzero offset.
/// </summary>
public bool F(){if(D!=HorizontalAlignment.Left){return true;}if(E!=0){return true;}return false;}
/// <summary>
/// Compares every formatting field with the given values and ignores the text A. The first mismatch
/// returns false.
/// </summary>
public bool G(Font font,Color color,HorizontalAlignment alignment,int offset){if(B.Name!=font.Name){return false;}if(B.Size!=font.Size){return false;}if(B.Style!=(int)font.Style){return false;}if(C.Red!=color.R){return false;}if(C.Green!=color.G){return false;}if(C.Blue!=color.B){return false;}if(D!=alignment){return false;}if(E!=offset){return false;}return true;}
/// <summary>
/// Runs the same comparison against another run's formatting. Texts are not compared.
/// </summary>
public bool G(HPC other){if(B.Name!=other.B.Name){return false;}if(B.Size!=other.B.Size){return false;}if(B.Style!=other.B.Style){return false;}if(C.Red!=other.C.Red){return false;}if(C.Green!=other.C.Green){return false;}if(C.Blue!=other.C.Blue){return false;}if(D!=other.D){return false;}if(E!=other.E){return false;}return true;}
/// <summary>
/// Parses a style string split on both ':' and ';', so keys and values alternate in one array. Each
/// part is matched by its AVC.HF hash, confirmed by exact comparison, and then index++ consumes the
/// next part as its value. Style flags are added to B.Style (1, 2, and 4 or 8). Size is read from
/// the text before the first 'p' with invariant culture. Color is read either as hex pairs starting
/// at index 1 or as three-digit decimals at 4, 8 and 12. The offset becomes -6 or 6.
/// </summary>
public void H(string style){if(style==null){return;}char[]separators=new char[]{':',';'};string[]parts=style.Split(separators);for(int index=0;index<parts.Length;index++){string part=parts[index];switch(AVC.HF(part)){case 549768767:{if(part==CVC.B(23325)){index++;B.Name=J(parts[index]);}break;}case 4284404126:{if(part==CVC.B(23348)){index++;B.Size=Convert.ToSingle(parts[index].Split(new char[]{'p'})[0],System.Globalization.NumberFormatInfo.InvariantInfo);}break;}case 3247228931:{if(part==CVC.B(23413)){index++;if(parts[index]==CVC.B(32338)){B.Style++;}}break;}case 252494808:{if(part==CVC.B(23392)){index++;if(parts[index]==CVC.B(32347)){B.Style+=2;}}break;}case 2041122471:{if(part==CVC.B(32246)){index++;if(parts[index]==CVC.B(32360)){B.Style+=4;}if(parts[index]==CVC.B(23579)){B.Style+=8;}}break;}case 1031692888:{if(part==CVC.B(32277)){index++;C=new ImageGear.ART.XML.ImGearARTXMLrgb();if(parts[index].StartsWith(CVC.B(23024))){C.Red=N(parts[index].Substring(1,2));C.Green=N(parts[index].Substring(3,2));C.Blue=N(parts[index].Substring(5,2));}else if(parts[index].StartsWith(CVC.B(23015))){C.Red=N(parts[index].Substring(4,3));C.Green=N(parts[index].Substring(8,3));C.Blue=N(parts[index].Substring(12,3));}}break;}case 127652482:{if(part==CVC.B(32288)){index++;if(parts[index]==CVC.B(32379)){D=HorizontalAlignment.Left;}if(parts[index]==CVC.B(32388)){D=HorizontalAlignment.Right;}if(parts[index]==CVC.B(32399)){D=HorizontalAlignment.Center;}}break;}case 742030163:{if(part==CVC.B(32309)){index++;if(parts[index].StartsWith(CVC.B(6529))){E=-6;}if(parts[index].StartsWith(CVC.B(32412))){E=6;}}break;}}}}
/// <summary>
/// Builds the reverse of H in this order: color, alignment for Center or Right only, offset sign,
/// style flags checked as 8, 4, 2, 1, size with invariant formatting, and the font name converted
/// by L. With a nonzero offset, B.Size is replaced by SPC.CBB(B.Size) before it is written, and the
/// new value stays in B.
/// </summary>
public string I(){string result="";if(C!=null){result+=string.Format(CVC.B(32415),C.Red,C.Green,C.Blue);}if(D==HorizontalAlignment.Center){result+=string.Format(CVC.B(32468));}else if(D==HorizontalAlignment.Right){result+=string.Format(CVC.B(32505));}if(E<0){result+=string.Format(CVC.B(32540));}else if(E>0){result+=string.Format(CVC.B(32585));}if(B!=null){if(E!=0){B.Size=SPC.CBB(B.Size);}if((B.Style&8)>0){result+=string.Format(CVC.B(32630));}if((B.Style&4)>0){result+=string.Format(CVC.B(32689));}if((B.Style&2)>0){result+=string.Format(CVC.B(32742));}if((B.Style&1)>0){result+=string.Format(CVC.B(32779));}result+=string.Format(System.Globalization.NumberFormatInfo.InvariantInfo,CVC.B(32814),B.Size);result+=string.Format(CVC.B(32853),L(B.Name));}return result;}
/// <summary>
/// Converts a name through K. If the native call throws, the input is returned unchanged.
/// </summary>
public string J(string name){StringBuilder result=new StringBuilder(256);try{K(name,result);}catch(Exception){return name;}return result.ToString();}
/// <summary>
/// Converts a name through M, returning the input unchanged if the call throws.
/// </summary>
public string L(string name){StringBuilder result=new StringBuilder(256);try{M(name,result);}catch(Exception){return name;}return result.ToString();}
/// <summary>
/// Two-character values are parsed as hex, except two specific strings that map to 0. Longer
/// values, such as the three-digit parts from H, are parsed as decimal.
/// </summary>
private byte N(string value){if(value.Length==2){if(value==CVC.B(32884)){return 0;}if(value==CVC.B(32889)){return 0;}return Convert.ToByte(value,16);}return Convert.ToByte(value);}
/// <summary>
/// Makes a deep copy with new font and color objects, so the copy can be changed without touching
/// this run. The text string is shared.
/// </summary>
public HPC O(){HPC copy=new HPC(A);copy.B=new ImageGear.ART.XML.ImGearARTXMLfont();copy.B.Name=B.Name;copy.B.Size=B.Size;copy.B.Style=B.Style;copy.C=new ImageGear.ART.XML.ImGearARTXMLrgb();copy.C.Red=C.Red;copy.C.Green=C.Green;copy.C.Blue=C.Blue;copy.C.Reserved=C.Reserved;copy.D=D;copy.E=E;return copy;}}
/// <summary>
/// Base for annotation wrappers, where A is the wrapped annotation.
/// </summary>
internal abstract class IPC{public readonly ImGearPDFAnnotation A;
/// <summary>
/// Whether flag XQC.A was already set on the annotation before the constructor turned it on.
/// </summary>
public readonly bool B;
/// <summary>
/// Whether flag XQC.B was already set before the constructor turned it on.
/// </summary>
public readonly bool C;
/// <summary>
/// Records the original XQC.A and XQC.B state, then sets both flags on the annotation. It then
/// makes sure the entry keyed by CVC.B(2833) holds a non-empty string. A new GUID string is put in
/// when the key is missing, holds a non-string or holds an empty string; an existing non-empty
/// string is kept. The early return still disposes both using blocks.
/// </summary>
public IPC(ImGearPDFAnnotation annotation,SPC page){XQC flags=annotation.MHB;A=annotation;B=(flags&XQC.A)==XQC.A;C=(flags&XQC.B)==XQC.B;flags|=(XQC.A|XQC.B);annotation.MHB=flags;ImGearPDFAtom key=new ImGearPDFAtom(CVC.B(2833));using(ImGearPDFBasDict dictionary=(ImGearPDFBasDict)annotation.SHB()){if(dictionary.Known(key)){using(ImGearPDFBasObj value=dictionary.Get(key)){if(value is ImGearPDFBasString){if(string.IsNullOrEmpty((value as ImGearPDFBasString).Value)){dictionary.Put(key,new ImGearPDFBasString(page.Z,false,Guid.NewGuid().ToString()));}}else{dictionary.Put(key,new ImGearPDFBasString(page.Z,false,Guid.NewGuid().ToString()));}return;}}dictionary.Put(key,new ImGearPDFBasString(page.Z,false,Guid.NewGuid().ToString()));}}
/// <summary>
/// Maps a numeric type code to its subclass. Any code other than the eight listed throws
/// ArgumentOutOfRangeException.
/// </summary>
internal static IPC KB(int type,ImGearPDFAnnotation annotation,SPC page){switch(type){case 606:return new JPC(annotation,page);case 600:return new KPC(annotation,page);case 601:return new LPC(annotation,page);case 3:return new MPC(annotation,page);case 502:return new NPC(annotation,page);case 604:return new OPC(annotation,page);case 515:return new QPC(annotation,page);case 605:return new PPC(annotation,page);default:throw new ArgumentOutOfRangeException(CVC.B(32905),string.Format(CVC.B(32914),type));}}}
/// <summary>
/// Tracks which properties of the annotation changed. Each IsXxxChanged property is a plain flag
/// over one private field.
/// </summary>
internal class JPC:IPC,WC{public JPC(ImGearPDFAnnotation annotation,SPC page):base(annotation,page){}
private bool D;
private bool E;
private bool F;
private bool G;
private bool H;
private bool I;
private bool J;
private bool K;
private bool L;
/// <summary>
/// True when at least one of the nine change flags is set.
/// </summary>
public bool LB{get{if(!IsVisibilityChanged&&!IsPositionChanged&&!IsSizeChanged&&!IsFitModeChanged&&!IsAlignmentChanged&&!IsBorderChanged&&!IsOrientationChanged&&!IsContentChanged&&!IsAspectRatioChanged){return false;}return true;}}
public bool IsVisibilityChanged{get{return D;}set{D=value;}}
public bool IsPositionChanged{get{return E;}set{E=value;}}
public bool IsSizeChanged{get{return F;}set{F=value;}}
public bool IsFitModeChanged{get{return G;}set{G=value;}}
public bool IsAlignmentChanged{get{return H;}set{H=value;}}
public bool IsBorderChanged{get{return I;}set{I=value;}}
public bool IsOrientationChanged{get{return J;}set{J=value;}}
public bool IsContentChanged{get{return K;}set{K=value;}}
public bool IsAspectRatioChanged{get{return L;}set{L=value;}}}
/// <summary>
/// Change tracking over six flags.
/// </summary>
internal class KPC:IPC,ED{public KPC(ImGearPDFAnnotation annotation,SPC page):base(annotation,page){}
private bool D;
private bool E;
private bool F;
private bool I;
private bool M;
private bool N;
/// <summary>
/// True if any of the six flags is set.
/// </summary>
public bool LB{get{if(!IsVisibilityChanged&&!IsPositionChanged&&!IsSizeChanged&&!IsBorderChanged&&!IsFillColorChanged&&!IsOpacityChanged){return false;}return true;}}
/// <summary>
/// True only when visibility is the sole change, for example a show or hide with no other edit.
/// </summary>
public bool MB{get{if(IsVisibilityChanged&&!IsPositionChanged&&!IsSizeChanged&&!IsBorderChanged&&!IsFillColorChanged&&!IsOpacityChanged){return true;}return false;}}
public bool IsVisibilityChanged{get{return D;}set{D=value;}}
public bool IsPositionChanged{get{return E;}set{E=value;}}
public bool IsSizeChanged{get{return F;}set{F=value;}}
public bool IsBorderChanged{get{return I;}set{I=value;}}
public bool IsFillColorChanged{get{return M;}set{M=value;}}
public bool IsOpacityChanged{get{return N;}set{N=value;}}}
/// <summary>
/// Same six flags and checks as KPC.
/// </summary>
internal class LPC:IPC,TC{public LPC(ImGearPDFAnnotation annotation,SPC page):base(annotation,page){}
private bool D;
private bool E;
private bool F;
private bool I;
private bool M;
private bool N;
public bool LB{get{if(!IsVisibilityChanged&&!IsPositionChanged&&!IsSizeChanged&&!IsBorderChanged&&!IsFillColorChanged&&!IsOpacityChanged){return false;}return true;}}
/// <summary>
/// As in KPC, true only when visibility alone changed.
/// </summary>
public bool MB{get{if(IsVisibilityChanged&&!IsPositionChanged&&!IsSizeChanged&&!IsBorderChanged&&!IsFillColorChanged&&!IsOpacityChanged){return true;}return false;}}
public bool IsVisibilityChanged{get{return D;}set{D=value;}}
public bool IsPositionChanged{get{return E;}set{E=value;}}
public bool IsSizeChanged{get{return F;}set{F=value;}}
public bool IsBorderChanged{get{return I;}set{I=value;}}
public bool IsFillColorChanged{get{return M;}set{M=value;}}
public bool IsOpacityChanged{get{return N;}set{N=value;}}}}
}
