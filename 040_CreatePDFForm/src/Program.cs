using System;
using System.IO;
using System.Drawing;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Evaluation;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms;

namespace CreatePDFForm
{
  internal static class Program
  {
    /// <summary>
    /// Global initializer for all codecs used by ImageGear.
    /// </summary>
    public static void InitializeImageGear()
    {
      ImGearEvaluationManager.Initialize();
      // In evaluation mode, output is produced with a watermark.
      ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;

      ImGearCommonFormats.Initialize();

      //Create the ImageGear PDF format and add it to the existing list of formats
      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
    }

    /// <summary>
    /// Global initializer for the PDF component used by ImageGear.
    /// </summary>
    public static void InitializeImageGearComponents()
    {
      ImGearPDF.Initialize();
    }

    /// <summary>
    /// Global terminator for the PDF component used by ImageGear.
    /// </summary>
    public static void TerminateImageGearComponents()
    {
      ImGearPDF.Terminate();
    }

    /// <summary>
    /// Make the rect based on the top left position and size.  The PDF image
    /// coordinate system is bottom-left based, and so adjustments are made for this.
    /// </summary>
    private static ImGearPDFFixedRect MakeFixedRect(int left, int top, Size size)
    {
      ImGearPDFFixedRect rect = new ImGearPDFFixedRect();
      rect.Left = ImGearPDF.IntToFixed(left);
      rect.Top = ImGearPDF.IntToFixed(top);
      rect.Right = ImGearPDF.IntToFixed(left + size.Width);
      rect.Bottom = ImGearPDF.IntToFixed(top - size.Height);

      return rect;
    }

    /// <summary>
    /// Create a new PDF document with one blank page.
    /// </summary>
    private static ImGearPDFDocument CreateDocument()
    {
      ImGearPDFDocument doc = new ImGearPDFDocument();

      //Create a new page with page rect 0,0 to 612,792 (lower left to upper right).
      ImGearPDFFixedRect r = MakeFixedRect( 0, 792, new Size( 612, 792 ) );
      doc.CreateNewPage( -1, r );

      return doc;
    }

    /// <summary>
    /// Create a combo box form field with several options and add it to the PDF page.  Note that
    /// the system font will be used to draw the component appearance.
    /// </summary>
    private static void CreateComboBoxExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Add a label to the page 
      AddText(page, left, top, "What is your role in the company?");

      //Create the combo box
      string name = "role";
      // The control starts one line height below the label, so the two do not overlap.
      ImGearPDFFixedRect r = MakeFixedRect(left, top - myLineHeight, myComboBoxSize);

      ComboBox cb = pdfDocument.Form.CreateComboBox(name, page, r);
      cb.AddOption("Please Select...", "not_selected");
      cb.AddOption("CEO", "ceo");
      cb.AddOption("Manager", "manager");
      cb.AddOption("Software Developer", "developer");
      cb.AddOption("Technical Writer", "technical_writer");
      cb.AddOption("Other", "other");
      // When Edit is false, the user can only pick from the listed options.
      cb.Edit = false;
      // Index 0 selects the "Please Select..." placeholder, whose export value is "not_selected".
      cb.SelectedIndex = 0;
      cb.Widgets[0].BorderColor = Color.Gray;
      cb.Widgets[0].FillColor = Color.AliceBlue;
    }

    /// <summary>
    /// Create a list box form field with several options and add it to the PDF page.  Note that
    /// the system font will be used to draw the component appearance.  Also note that the list
    /// is configured for multiple selections.
    /// </summary>
    private static void CreateListBoxExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Add a label to the page 
      AddText(page, left, top, "Please indicate which products you wish to purchase");

      //Create the list box
      string name = "products";
      ImGearPDFFixedRect r = MakeFixedRect(left, top - myLineHeight, myListBoxSize);

      ListBox lb = pdfDocument.Form.CreateListBox(name, page, r);
      lb.AddOption("PrizmDoc", "prizmdoc");
      lb.AddOption("ImageGear", "imagegear");
      lb.AddOption("ImagXpress", "imagxpress");
      lb.AddOption("OnTask", "ontask");
      lb.AddOption("Barcode Xpress", "barcodexpress");
      lb.AddOption("PDF Xpress", "pdfxpress");
      lb.SelectedIndex = 0;
      // MultiSelect lets the user pick several products. SelectedIndex 0 only preselects the first
      // one.
      lb.MultiSelect = true;
      lb.Widgets[0].BorderColor = Color.Gray;
      lb.Widgets[0].FillColor = Color.AliceBlue;
    }

    /// <summary>
    /// Create a text form field and add it to the PDF page.  Note that the system font will
    /// be used to draw the component appearance.  Also note that this text field allows for
    /// multiple lines of text input.
    /// </summary>
    private static void CreateTextFieldExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Add a label to the page 
      AddText(page, left, top, "Please leave your comments here");

      //Create the text form field
      string name = "comments";
      ImGearPDFFixedRect r = MakeFixedRect(left, top - myLineHeight, myTextBoxSize);

      TextField tf = pdfDocument.Form.CreateTextField(name, page, r);
      tf.MultiLine = true;
      tf.Widgets[0].BorderColor = Color.Gray;
      tf.Widgets[0].FillColor = Color.AliceBlue;
    }

    /// <summary>
    /// Create a radio button form field and add to the PDF page.  Note that the appearances
    /// of the radio buttons are automatically created, and no manual drawing of the components
    /// is necessary.
    /// </summary>
    private static void CreateRadioButtonExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Add a label to the page 
      AddText(page, left, top, "Payment Option");

      //Create the radio button form field
      string name = "payment";
      RadioGroup rg = pdfDocument.Form.CreateRadioGroup(name);
      ImGearPDFFixedRect r1 = MakeFixedRect(left, top - myLineHeight, myRadioButtonSize);
      // The second button is placed one line height below the first, and each label below uses the
      // same top as its button.
      ImGearPDFFixedRect r2 = MakeFixedRect(left, top - (2 * myLineHeight), myRadioButtonSize);
      rg.AddWidget(page, r1);
      rg.AddWidget(page, r2);
      // Option indices follow the order in which the widgets were added, so options[0] belongs to
      // r1 and options[1] to r2.
      rg.SelectedIndex = 0;
      rg.Options[0].ExportValue = "check";
      rg.Options[1].ExportValue = "creditcard";

      //Create the column of adjacent text labels 
      AddText(page, left + myRadioButtonSize.Width + myPadding.Width, top - myLineHeight, "Check");
      AddText(page, left + myRadioButtonSize.Width + myPadding.Width, top - (2 * myLineHeight), "Credit Card");

      //Set some visual appearance properties
      foreach (WidgetAnnotation wannot in rg.Widgets)
      {
        wannot.BorderColor = Color.Gray;
        wannot.FillColor = Color.AliceBlue;
      }
    }

    /// <summary>
    /// Create a checkbox form field and add to the PDF page.  Note that the appearances
    /// of the checkboxes are automatically created, and no manual drawing of the components
    /// is necessary.
    /// </summary>
    private static void CreateCheckBoxExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Create the checkbox 
      string name = "agree_to_terms";
      //Specify what the "on" or checked value is.
      string value = "Yes";
      // The checkbox and its label share the same top, so they appear on one row with no separate
      // label line.
      ImGearPDFFixedRect r = MakeFixedRect(left, top, myCheckboxSize);
      // 'value' is the export value written for the field when the box is checked.
      CheckBox cb = pdfDocument.Form.CreateCheckBox(name, page, r, value);
      //Create a label to display adjacent to the checkbox component
      AddText(page, left + myCheckboxSize.Width + myPadding.Width, top, "I agree to the general terms and conditions");

      //Set some visual appearance properties
      foreach (WidgetAnnotation wannot in cb.Widgets)
      {
        wannot.BorderColor = Color.Gray;
        wannot.FillColor = Color.AliceBlue;
      }
    }

    /// <summary>
    /// Create a simple signature form field and add to the PDF page.
    /// </summary>
    private static void CreateSignatureFieldExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;

      //Display a label to prompt the user for a signature
      AddText(page, left, top, "Please sign this form");
      //Create the signature component
      string name = "signature";
      ImGearPDFFixedRect r = MakeFixedRect(left, top - myLineHeight, mySignatureSize);
      SignatureField signature = pdfDocument.Form.CreateSignatureField(name, page, r);
      signature.Widgets[0].BorderColor = Color.Gray;
      signature.Widgets[0].FillColor = Color.AliceBlue;
    }

    /// <summary>
    /// Create an orange button that can be clicked to submit the form and add it to the PDF page.
    /// Note that the appearance of the button and the label will be automatically created, and
    /// no manual drawing of the component is necessary.
    /// </summary>
    private static void CreatePushButtonExample(ImGearPDFDocument pdfDocument, int left, int top)
    {
      string name = "submit";

      ImGearPDFPage page = pdfDocument.Pages[0] as ImGearPDFPage;
      ImGearPDFFixedRect r = MakeFixedRect(left, top, myPushButtonSize);
      string label = "Submit Form";
      // The label is given when the button is created, so its caption appearance is built here.
      PushButton pb = pdfDocument.Form.CreatePushButton(name, page, r, label);
      pb.Widgets[0].BorderColor = Color.DarkOrange;
      pb.Widgets[0].FillColor = Color.Orange;
    }

    /// <summary>
    /// Create a simple text element and add it to the PDF page.
    /// </summary>
    private static void AddText(ImGearPDFPage page, int left, int top, String text)
    {
      // Every label opens the page content, adds one element and writes it back, so each AddText
      // call is a full read-modify-write of the page content.
      using( ImGearPDEContent content = page.GetContent() )
      {
        //Create the text element
        ImGearPDEText textElement = CreateTextElement(left, top, text);
        //Add the new text element to the page content
        content.AddElement( int.MaxValue - 1, textElement );
        //Write the modified content back to the page.
        page.SetContent();
      }
    }

    /// <summary>
    /// Create a simple text element that is added to a page.
    /// </summary>
    private static ImGearPDEText CreateTextElement(int left, int top, String text)
    {
      double height = 16;
      //Create the font to use
      ImGearPDEFont font = CreateFont("Times-Roman", "Type1");
      //Get the font attributes to position the baseline
      ImGearPDEFontAttrs fontAttributes = font.GetAttributes();
      // The matrix origin is the text baseline, so the line is moved down by the font's
      // bounding-box top (1000 units per em, scaled to 16 points) so the glyph tops sit at 'top'.
      // If BBox.Top were 900, y = top - 14.4.
      double y = top - height * (double)(fontAttributes.BBox.Top) / 1000.0;
      ImGearPDFFixedMatrix cm = new ImGearPDFFixedMatrix();
      // A and D scale the text to 16 points, and H and V place the baseline origin at (left, y).
      cm.A = ImGearPDF.DoubleToFixed(height);
      cm.D = ImGearPDF.DoubleToFixed(height);
      cm.H = ImGearPDF.DoubleToFixed(left);
      cm.V = ImGearPDF.DoubleToFixed(y);

      //create the text element
      ImGearPDEText te = new ImGearPDEText();
      ImGearPDEGraphicState gstate = new ImGearPDEGraphicState();
      te.Add(ImGearPDETextFlags.TEXT_RUN, 0, text, font, gstate, null, cm, null);
      return te;
    }

    /// <summary>
    /// Create a new font object given a name and type ("Type#"). 
    /// </summary>
    private static ImGearPDEFont CreateFont(string fontName, string fontType)
    {
      // The font is built from its name and type alone, covering character codes 0 to 255.
      return new ImGearPDEFont(new ImGearPDEFontAttrs()
      {
        Name = new ImGearPDFAtom(fontName),
        Type = new ImGearPDFAtom(fontType)
      }, 0, 255, null, null, null, null, 0, 0, 0, null);
    }

    /// <summary>
    /// Check if the help flag was set or if the -silent flag was set.
    /// </summary>
    private static void ParseCommandLine( string[] args, out bool silent )
    {
      silent = false;

      foreach (string arg in args)
      {
        if (arg == "-h" ||
            arg == "--help" ||
            arg == "/h")
        {
          Console.WriteLine(String.Join(Environment.NewLine, new string[] {
            @"CreatePDFForm [-h | --help | /h] [-s | --silent | /s]",
            @"",
            @"Saves a new PDF with new Acroform fields.",
            @"",
            @"Optional Arguments:",
            @"  -h, --help, /h          Show this message and exit.",
            @"  -s, --silent, /s        Runs the sample silently (no user prompts)",
            @"",
            @"The saved PDF is written to:",
            outputFilename }));

          // Here 'silent' reflects only the flags that came before the help flag, so "-s -h" skips
          // the prompt but "-h -s" does not.
          ExitPrompt(silent);
          Environment.Exit(0);
        }

        if (arg == "-s" ||
            arg == "--silent" ||
            arg == "/s")
        {
          silent = true;
        }
      }
    }

    /// <summary>
    /// Prompt the user on exit if not in silent mode.
    /// </summary>
    private static void ExitPrompt( bool silent )
    {
      if (!silent)
      {
        Console.WriteLine("Press any key to exit sample...");
        Console.ReadKey();
      }
    }

    /// <summary>
    /// Entry point for this sample.
    /// </summary>
    private static void Main(string[] args)
    {
      bool silent = false;

      try
      {
        // Parsing runs before ImageGear is initialized, so the help output exits without loading
        // any library.
        ParseCommandLine(args, out silent);
        InitializeImageGear();
        InitializeImageGearComponents();

        //Create a blank PDF and add the different form fields.
        ImGearPDFDocument pdfDocument = CreateDocument();
        // The form has to exist before any pdfDocument.Form.Create* call below.
        pdfDocument.CreateForm();
        // The vertical offsets stack the sections without overlap. With top 762, the list box ends
        // at 618, the text box at 478, the second radio button at 396, the signature box at 238,
        // and the button at 182, all above the page bottom at 0.
        int left = contentTopLeft.X;
        int top = contentTopLeft.Y;
        CreateComboBoxExample(pdfDocument, left, top);
        CreateListBoxExample(pdfDocument, left, top - 60);
        CreateTextFieldExample(pdfDocument, left, top - 180);
        CreateRadioButtonExample(pdfDocument, left, top - 300);
        CreateCheckBoxExample(pdfDocument, left, top - 400);
        CreateSignatureFieldExample(pdfDocument, left, top - 460);
        CreatePushButtonExample(pdfDocument, left, top - 560);

        //Save the PDF to disk.
        pdfDocument.Save(outputFilename, ImGearSavingFormats.PDF, 0, 0, 1, ImGearSavingModes.OVERWRITE);
        // Terminate runs after Save, because the document still needs the PDF component while it
        // is written.
        TerminateImageGearComponents();

        Console.WriteLine("File saved to " + outputFilename);
      }
      catch (Exception e)
      {
        Console.WriteLine("An exception occurred: " + e.Message);
      }

      ExitPrompt(silent);
    }

    private static readonly Size myPushButtonSize = new Size(100, 20);
    private static readonly Size myCheckboxSize = new Size(18, 18);
    private static readonly Size myRadioButtonSize = new Size(18, 18);
    private static readonly Size myComboBoxSize = new Size(150, 20);
    private static readonly Size myListBoxSize = new Size(150, 60);
    private static readonly Size myTextBoxSize = new Size(540, 80);
    private static readonly Size mySignatureSize = new Size(200, 40);
    private static readonly int myLineHeight = 24;
    private static readonly Size myPadding = new Size(10, 20);
    private static readonly Point contentTopLeft = new Point(30, 762);
    /// <summary>
    /// The output path is resolved from the executable's folder, two levels up into Images. Save
    /// uses OVERWRITE, so an existing file there is replaced.
    /// </summary>
    private static readonly string outputFilename = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\Images", "CreatePDFForm_Output.pdf"));
  }
}
