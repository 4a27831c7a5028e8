/*
 * Wraps an ImageGear page view with first, previous, next and last buttons and a title label,
 * showing one page of a document at a time. Assigning Document disposes any document already held,
 * shows page 0 of the new one and recomputes the buttons. Each button handler moves
 * currentPageIndex, hands that page to igPageView, refreshes it and then calls
 * ValidateButtonsState again.
 */
using System;
using System.Windows.Forms;
using ImageGear.Windows.Forms;
using ImageGear.Core;

namespace PDFMerge
{
  public partial class ImGearDocumentView : UserControl
  {
    public const int FIRST_PAGE_INDEX = 0;

    #region Members Definition
    private ImGearDocument igDocument = null;
    #endregion Members Definition


    #region Methods

    /// <summary>
    /// Enables a button only where that move is possible, and turns every button off when there is
    /// no document or only one page. For a 3-page document at index 1 all four buttons are enabled;
    /// at index 2, Next and Last are off.
    /// </summary>
    private void ValidateButtonsState()
    {
      if (igDocument == null || igDocument.Pages.Count == 1)
      {
        buttonFirstPage.Enabled = false;
        buttonPreviousPage.Enabled = false;
        buttonNextPage.Enabled = false;
        buttonLastPage.Enabled = false;
      }
      else
      {
        buttonFirstPage.Enabled = (this.currentPageIndex != FIRST_PAGE_INDEX);
        buttonPreviousPage.Enabled = (this.currentPageIndex > FIRST_PAGE_INDEX);

        buttonNextPage.Enabled = (this.currentPageIndex < igDocument.Pages.Count - 1);
        buttonLastPage.Enabled = (this.currentPageIndex != igDocument.Pages.Count - 1);
      }
    }

    private void buttonFirstPage_Click(object sender, EventArgs e)
    {
      this.currentPageIndex = FIRST_PAGE_INDEX;

      igPageView.Page = igDocument.Pages[this.currentPageIndex];
      igPageView.Refresh();

      this.ValidateButtonsState();
    }

    private void buttonPreviousPage_Click(object sender, EventArgs e)
    {
      // The pre-decrement updates the stored index before it is used, and relies on Previous being
      // disabled at page 0.
      igPageView.Page = igDocument.Pages[--this.currentPageIndex];
      igPageView.Refresh();

      this.ValidateButtonsState();
    }

    private void buttonNextPage_Click(object sender, EventArgs e)
    {
      igPageView.Page = igDocument.Pages[++this.currentPageIndex];
      igPageView.Refresh();

      this.ValidateButtonsState();
    }

    private void buttonLastPage_Click(object sender, EventArgs e)
    {
      this.currentPageIndex = igDocument.Pages.Count - 1;

      igPageView.Page = igDocument.Pages[this.currentPageIndex];
      igPageView.Refresh();

      this.ValidateButtonsState();
    }

    #endregion Methods


    #region Construction, De-Construction

    public ImGearDocumentView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// The view owns its document, so the page is detached from igPageView before the document is
    /// disposed.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();

        if (igDocument != null)
        {
          igPageView.Page = null;
          
          igDocument.Dispose();
          igDocument = null;
        }
      }
      base.Dispose(disposing);
    }

    #endregion Construction, De-Construction



    #region Properties

    public ImGearDocument Document
    {
      get { return igDocument; }
      set 
      {
        if (igDocument != null)
        {
          igPageView.Page = null;
          
          igDocument.Dispose();
          igDocument = null;

          // Cleared because a new document, if one is given, restarts at page 0.
          currentPageIndex = -1;

          ValidateButtonsState();
        }

        igDocument = value;

        if (igDocument != null)
        {
          currentPageIndex = FIRST_PAGE_INDEX;

          igPageView.Page = igDocument.Pages[currentPageIndex];

          ValidateButtonsState();
        }

        igPageView.Refresh();
      }
    }

    public string Title
    {
      get { return labelTitle.Text; }
      set { labelTitle.Text = value; }
    }

    /// <summary>
    /// Index into igDocument.Pages of the page on screen; it is -1 while no document is set.
    /// </summary>
    private int currentPageIndex = -1;

    #endregion Properties
  }
}
