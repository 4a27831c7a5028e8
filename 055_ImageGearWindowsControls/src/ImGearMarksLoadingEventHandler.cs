namespace ImageGear.Windows.Controls
{

  /// <summary>
  /// Represents the method to handle the ThumbnailList.MarksLoading event.
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="e"></param>
  public delegate void ImGearMarksLoadingEventHandler(object sender,ImGearMarksLoadingEventArgs e);
}
