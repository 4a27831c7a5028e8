namespace ImageGear.Processing.ImageClean {
//////////////////////////////////////////////////////////////////////////////////////////
/// Border options.
/// Holds the maximum border sizes and the minimum line count and width in a block.
//////////////////////////////////////////////////////////////////////////////////////////
public sealed class ImGearICBorderOptions
{
	/// <summary>
	/// All six options are public fields with no range checks. A value of 0 means none.
	/// </summary>
	public int nLeftBorderSize;
	public int nRightBorderSize;
	public int nTopBorderSize;
	public int nBottomBorderSize;
	public int nMinLinesNum;
	public int nMinLineWidth;

	//////////////////////////////////////////////////
	/// Contructor. All options are set to 0.
	//////////////////////////////////////////////////
	public ImGearICBorderOptions()
	{
		// The default constructor sets every option to zero.
		Initialize(0, 0, 0, 0, 0, 0);
	}

	//////////////////////////////////////////////////
	/// Contructor.
	/// Params:
	/// maxLeftBorderSize - Maximum size of the left border.
	/// maxRightBorderSize - Maximum size of the right border.
	/// maxTopBorderSize - Maximum size of the top border.
	/// maxBottomBorderSize - Maximum size of the bottom border.
	/// minLineCountInBlock - Minimum number of lines in a block.
	/// minLineWidthInBlock - Minimum width of a line in a block.
	//////////////////////////////////////////////////
	public ImGearICBorderOptions(int maxLeftBorderSize, int maxRightBorderSize, int maxTopBorderSize, int maxBottomBorderSize, int minLineCountInBlock, int minLineWidthInBlock)
	{
		Initialize(maxLeftBorderSize, maxRightBorderSize, maxTopBorderSize, maxBottomBorderSize, minLineCountInBlock, minLineWidthInBlock);
	}

	private void Initialize(int leftBorderSize, int rightBorderSize, int topBorderSize, int bottomBorderSize, int minLinesNum, int minLineWidth)
	{
		nLeftBorderSize = leftBorderSize;
		nRightBorderSize = rightBorderSize;
		nTopBorderSize = topBorderSize;
		nBottomBorderSize = bottomBorderSize;
		nMinLinesNum = minLinesNum;
		nMinLineWidth = minLineWidth;
	}
}
}
