using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Tests.OCRPrograms;

/// <summary>
/// Drives a program's form as a user does: calls the handler a menu item calls and answers the modal dialog the
/// handler opens (Mono's file dialog, the program's own dialogs) from a timer on the same thread. Any other window
/// that comes up (an exception box, a message box) is closed and reported, so a test fails instead of hanging.
/// </summary>
internal sealed class OcrProgramDriver
{
    private readonly Form form;
    public readonly List<string> UnexpectedWindows = new List<string>();

    public OcrProgramDriver(Form form) { this.form = form; }

    public T Field<T>(string name) =>
        (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

    public string Status => Field<ToolStripStatusLabel>("toolStripStatusLabel").Text;
    public string Text => Field<TextBox>("txtRecText").Text;

    public void Invoke(string method, params object[] args)
    {
        MethodInfo m = form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        try
        {
            m.Invoke(form, args);
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    /// <summary>Calls a menu item's Click handler.</summary>
    public void Click(string handler) => Invoke(handler, null, EventArgs.Empty);

    /// <summary>Calls a Click handler that opens a dialog; <paramref name="answer"/> fills and closes the dialog.</summary>
    public void Click(string handler, Func<Form, bool> answer)
    {
        Timer timer = new Timer { Interval = 200 };
        Form answered = null;
        timer.Tick += (sender, e) =>
        {
            // stopped while a window is answered: the answer may pump the dialog's messages (PressOpen)
            timer.Stop();
            try
            {
                foreach (Form open in new List<Form>(Application.OpenForms.Cast()))
                {
                    if (open == form || open == answered || !open.Visible)
                        continue;
                    if (answered == null && answer(open))
                        answered = open;
                    else
                    {
                        UnexpectedWindows.Add(open.GetType().Name + ": " + open.Text);
                        open.Close();
                    }
                    return;
                }
            }
            finally
            {
                timer.Start();
            }
        };
        timer.Start();
        try
        {
            Click(handler);
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
        }
    }

    /// <summary>Answers Mono's open-file dialog with a file name and presses Open.</summary>
    public static Func<Form, bool> OpenFile(string path) => dialog =>
    {
        ComboBox fileName = Find<ComboBox>(dialog, c => c.GetType() == typeof(ComboBox) && c.DropDownStyle != ComboBoxStyle.DropDownList);
        Button open = Find<Button>(dialog, b => b.Text.Replace("&", "") == "Open");
        if (fileName == null || open == null)
            return false;
        fileName.Text = path;
        PressOpen(dialog, open);
        return true;
    };

    /// <summary>
    /// Presses Open in Mono's file dialog. The dialog makes thumbnails of the image files it lists on a thread of its
    /// own, which calls into the dialog while it holds a lock that Open takes too: pressed at that moment, both wait
    /// for ever. The lock is taken here first, the dialog's messages pumped until it is free, and held over Open.
    /// </summary>
    private static void PressOpen(Form dialog, Button open)
    {
        const BindingFlags inside = BindingFlags.Instance | BindingFlags.NonPublic;
        Control view = Find<Control>(dialog, c => c.GetType().Name == "MWFFileView");
        object creator = view?.GetType().GetField("thumbCreator", inside)?.GetValue(view);
        object thumbnails = creator?.GetType().GetField("lockobject", inside)?.GetValue(creator);
        if (thumbnails == null)
        {
            Press(open);
            return;
        }
        while (!System.Threading.Monitor.TryEnter(thumbnails, 10))
            Application.DoEvents();
        try
        {
            Press(open);
        }
        finally
        {
            System.Threading.Monitor.Exit(thumbnails);
        }
    }

    public static void Press(Button button) =>
        typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(button, new object[] { EventArgs.Empty });

    public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
    {
        foreach (Control child in parent.Controls)
        {
            if (child is T found && match(found))
                return found;
            T inner = Find(child, match);
            if (inner != null)
                return inner;
        }
        return null;
    }

    /// <summary>
    /// A white page with black bars where lines of text would be, saved as a BMP (PNG does not load here) in the
    /// folder both programs start their open dialog in, ..\..\Images beside their start folder.
    /// </summary>
    public static string TextLikePage()
    {
        string images = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "Images"));
        Directory.CreateDirectory(images);
        string path = Path.Combine(images, "ocr-program-" + Guid.NewGuid().ToString("N") + ".bmp");
        using (Bitmap bitmap = new Bitmap(300, 120, PixelFormat.Format24bppRgb))
        {
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                for (int line = 0; line < 4; line++)
                    for (int word = 0; word < 5; word++)
                        g.FillRectangle(Brushes.Black, 10 + word * 56, 12 + line * 26, 44, 12);
            }
            bitmap.SetResolution(150, 150);
            bitmap.Save(path, ImageFormat.Bmp);
        }
        return path;
    }
}

internal static class FormCollectionExtensions
{
    public static IEnumerable<Form> Cast(this FormCollection forms)
    {
        foreach (Form form in forms)
            yield return form;
    }
}
