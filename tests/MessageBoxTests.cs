// Jobs M1 to M4: CPWSMessageBox shown under Xvfb and answered as a person would, through Desktop.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xunit;

namespace De.Torderel.CPWS.Framework.Utils.Tests
{
    /// <summary>
    /// Plays the person and the window manager for forms shown under Xvfb. Run shows a form; while it
    /// blocks in its modal loop, a timer hands the topmost visible form to each step in turn until the
    /// step returns true (10 seconds at most a step). Activation, keys, clicks and the close cross go
    /// to the program as X events, as a window manager, a keyboard and a mouse send them.
    /// </summary>
    internal static class Desktop
    {
        /// <summary>
        /// These bindings reach the X display directly, so the tests can send the program the same
        /// events a window manager, keyboard or mouse would send.
        /// </summary>
        [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] static extern IntPtr XDefaultRootWindow(IntPtr display);
        [DllImport("libX11.so.6")] static extern IntPtr XInternAtom(IntPtr display, string name, bool onlyIfExists);
        [DllImport("libX11.so.6")] static extern int XChangeProperty(IntPtr display, IntPtr window, IntPtr property, IntPtr type, int format, int mode, long[] data, int count);
        [DllImport("libX11.so.6")] static extern int XKeysymToKeycode(IntPtr display, IntPtr keysym);
        [DllImport("libX11.so.6")] static extern int XSendEvent(IntPtr display, IntPtr window, bool propagate, IntPtr mask, long[] xevent);
        [DllImport("libX11.so.6")] static extern int XFlush(IntPtr display);

        /// <summary>
        /// These are X keysym values; Key turns them into keycodes for the display before sending
        /// them.
        /// </summary>
        public const int Enter = 0xff0d, Escape = 0xff1b, Delete = 0xffff;
        /// <summary>
        /// One display connection is opened when the class is first used and is shared by every
        /// helper; it is never closed.
        /// </summary>
        static readonly IntPtr Display = XOpenDisplay(IntPtr.Zero);

        /// <summary>
        /// A step returns false to be offered the topmost form again on the next tick, and true to
        /// pass control to the following step. The number of steps that returned true must equal
        /// steps.Length once show returns. With no steps, any form that appears stays open until
        /// the 200-tick limit, and then the run fails.
        /// </summary>
        public static T Run<T>(Func<T> show, params Func<Form, bool>[] steps)
        {
            Exception failure = null;
            int step = 0, ticks = 0;
            // A Windows Forms timer raises Tick on the UI thread. It therefore keeps firing inside
            // the modal loop that show enters, so the steps run on the same thread as the form.
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    // Application.OpenForms lists forms in opening order, so the last visible one
                    // is the box most recently shown above its owner.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    if (top == null)
                        return;
                    // After a failure no more steps run. Each tick closes one remaining form, so
                    // show returns and the exception can be rethrown.
                    if (failure != null)
                    {
                        top.DialogResult = DialogResult.OK; // closes whatever is left
                        return;
                    }
                    try
                    {
                        // Ticks count from the last step that succeeded. At 50 ms each, 200 ticks
                        // give a step about 10 seconds before it counts as failed.
                        if (++ticks > 200)
                            throw new TimeoutException("Schritt " + step + " wartet vergeblich, offen: " + top.Text);
                        if (step < steps.Length && steps[step](top))
                        {
                            // Resetting ticks gives every step its own full time limit.
                            step++;
                            ticks = 0;
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions are kept rather than thrown, because throwing inside Tick
                        // would leave the modal loop.
                        failure = e;
                    }
                };
                timer.Start();
                T result = show();
                // The exception is rethrown only after show has returned, with its original stack
                // trace, so the test reports the assertion that actually failed.
                if (failure != null)
                    ExceptionDispatchInfo.Capture(failure).Throw();
                Assert.Equal(steps.Length, step);
                return result;
            }
        }

        /// <summary>Makes the form the active window; true once the form has been activated.</summary>
        public static bool Activate(Form f)
        {
            if (Form.ActiveForm == f)
                return true;
            // This writes the form's window handle into the _NET_ACTIVE_WINDOW property of the
            // root window and flushes it at once. The method keeps returning false until WinForms
            // reports the form as active, so Run keeps calling it tick after tick.
            XChangeProperty(Display, XDefaultRootWindow(Display), XInternAtom(Display, "_NET_ACTIVE_WINDOW", false), (IntPtr)33, 32, 0, new[] { (long)f.Handle }, 1);
            XFlush(Display);
            return false;
        }

        public static bool Key(Control c, int keysym)
        {
            // Keysyms must be mapped to this display's keycode. Shifting by 32 places the keycode
            // in the upper half of the last word given to Send.
            long code = XKeysymToKeycode(Display, (IntPtr)keysym);
            // Two events go to the same control, the second only if the first was flushed. Both
            // carry the same keycode, so the program sees a complete key stroke.
            return Send(c, 2, 0, 0, 0, 0, 0, code << 32, 1) && Send(c, 3, 0, 0, 0, 0, 0, code << 32, 1);
        }

        /// <summary>Left button clicks at p (the middle by default) of the control.</summary>
        public static bool Click(Control c, Point? p = null, int clicks = 1)
        {
            Point at = p ?? new Point(c.Width / 2, c.Height / 2);
            // The casts pack X into the low 32 bits and Y into the high 32 bits of one word. The
            // uint cast keeps a negative X from setting the high bits. For example, the point (40,
            // 12) becomes 40 | 12 << 32.
            long time = Environment.TickCount, xy = (uint)at.X | (long)at.Y << 32;
            // Each click sends one pair of events with the same time and position, so clicks = 2
            // sends two pairs with identical timestamps.
            for (int i = 0; i < clicks; i++)
            {
                Send(c, 4, 0, 0, time, xy, xy, 1L << 32, 1);
                Send(c, 5, 0, 0, time, xy, xy, 256 | 1L << 32, 1);
            }
            return true;
        }

        public static bool CloseCross(Form f)
        {
            // The format is 32, and the two atoms are looked up by name, as a window manager sends
            // them when the title-bar close button is pressed.
            return Send(f, 33, (long)XInternAtom(Display, "WM_PROTOCOLS", false), 32, (long)XInternAtom(Display, "WM_DELETE_WINDOW", false));
        }

        /// <summary>Sends an X event of the type to the control's window; words go from the one after the window on.</summary>
        static bool Send(Control c, long type, params long[] words)
        {
            // The buffer has 24 words. Word 0 holds the type, words 3 and 4 hold the display and
            // the target window, and the caller's words start at word 5. All other words stay
            // zero.
            long[] xevent = new long[24];
            xevent[0] = type;
            xevent[3] = (long)Display;
            xevent[4] = (long)c.Handle;
            words.CopyTo(xevent, 5);
            // The event goes straight to the control's own window with no event mask. Only the
            // flush result is reported to the caller.
            XSendEvent(Display, c.Handle, false, IntPtr.Zero, xevent);
            return XFlush(Display) >= 0;
        }

        /// <summary>
        /// The search covers all nested controls. Single throws unless exactly one control has that
        /// name.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();
    }

    public class MessageBoxTests
    {
        /// <summary>The captions left to right; each button lies wholly in sight.</summary>
        static string Buttons(Form box)
        {
            // The check fails if any button is clipped by its panel, for example when a long
            // caption pushes a button outside the visible area.
            Control panel = Desktop.Find<Control>(box, "flpanButtons");
            Assert.All(panel.Controls.Cast<Control>(), b => Assert.True(panel.ClientRectangle.Contains(b.Bounds), b.Text + " verdeckt"));
            // Buttons are ordered by their left edge, not by their order in the collection, so the
            // captions read as the user sees them.
            return string.Join("|", panel.Controls.Cast<Control>().OrderBy(b => b.Left).Select(b => b.Text));
        }

        /// <summary>
        /// The name is null when the box has no such button, so Assert.Equal can compare it with an
        /// expected null.
        /// </summary>
        static string Name(IButtonControl button) => button == null ? null : ((Control)button).Name;

        /// <summary>Enter, Escape, the close cross or a click on the button with the caption.</summary>
        static bool Act(Form box, string action)
        {
            switch (action)
            {
                case "Enter": return Desktop.Key(box, Desktop.Enter);
                case "Escape": return Desktop.Key(box, Desktop.Escape);
                case "Kreuz": return Desktop.CloseCross(box);
                // Any other action is treated as a caption. Single throws if no button, or more
                // than one, carries that text.
                default: return Desktop.Click(Desktop.Find<Control>(box, "flpanButtons").Controls.Cast<Control>().Single(b => b.Text == action));
            }
        }

        [Fact]
        public void OkBoxShowsTextInstructionCaptionAndIcon()
        {
            using (Form owner = new Form { Text = "Besitzer" })
            {
                // The owner is shown first so the box can be checked against it as its Owner.
                owner.Show();
                Assert.Equal(DialogResult.OK, Desktop.Run(() => CPWSMessageBox.Show(owner, "Der Text", "Titel", "Die Anleitung", CPWSMessageBoxIcon.Warning),
                    Desktop.Activate,
                    box =>
                    {
                        Assert.Same(owner, box.Owner);
                        Assert.Equal("Titel", box.Text);
                        // The instruction follows the text after one blank line and is marked with
                        // "» ".
                        Assert.Equal("Der Text\r\n\r\n» Die Anleitung", Desktop.Find<Label>(box, "lblText").Text);
                        PictureBox picture = Desktop.Find<PictureBox>(box, "picIcon");
                        Assert.True(picture.Visible && picture.Image.Size == new Size(32, 32));
                        Assert.False(Desktop.Find<LinkLabel>(box, "lblLink").Visible);
                        Assert.Equal("OK", Buttons(box));
                        // Enter closes the box through AcceptButton, which is the only button
                        // here. No CancelButton is set.
                        Assert.Equal("Button1", Name(box.AcceptButton));
                        Assert.Null(box.CancelButton);
                        return Act(box, "Enter");
                    }));
            }
            // Another icon value hides the picture, and the close cross answers OK as the button does.
            Assert.Equal(DialogResult.OK, Desktop.Run(() => CPWSMessageBox.Show("Nur Text", "Titel", (CPWSMessageBoxIcon)7),
                box => !Desktop.Find<PictureBox>(box, "picIcon").Visible && Desktop.Find<Label>(box, "lblText").Text == "Nur Text" && Act(box, "Kreuz")));
        }

        [Theory]
        [InlineData(CPWSMessageBoxButtons.YesNo, "Ja|Nein", "Button2", "Button2", "Enter", DialogResult.No)]
        [InlineData(CPWSMessageBoxButtons.YesNo, "Ja|Nein", "Button2", "Button2", "Kreuz", DialogResult.No)]
        [InlineData(CPWSMessageBoxButtons.YesNoCancel, "Ja|Nein|Abbrechen", "Button1", "Button3", "Escape", DialogResult.Cancel)]
        [InlineData(CPWSMessageBoxButtons.YesNoCancel, "Ja|Nein|Abbrechen", "Button1", "Button3", "Ja", DialogResult.Yes)]
        [InlineData(CPWSMessageBoxButtons.CorrectReject, "Korrigieren|Verwerfen", "Button1", "Button1", "Verwerfen", DialogResult.OK)]
        public void PresetButtonsGiveTheirResults(CPWSMessageBoxButtons buttons, string captions, string accept, string cancel, string action, DialogResult expected)
        {
            // Each row gives the captions in display order, the names of the accept and cancel
            // buttons, and the action taken. For YesNo, Button2 is both accept and cancel, so
            // Enter and the close cross both answer No. For CorrectReject, clicking Verwerfen
            // returns OK.
            Assert.Equal(expected, Desktop.Run(() => CPWSMessageBox.Show("Frage?", "Titel", buttons),
                Desktop.Activate,
                box =>
                {
                    Assert.Equal(captions, Buttons(box));
                    Assert.Equal(accept, Name(box.AcceptButton));
                    Assert.Equal(cancel, Name(box.CancelButton));
                    // Keyboard focus starts on the accept button, so Enter and Space act on the
                    // default answer.
                    Assert.Equal(accept, box.ActiveControl.Name);
                    return Act(box, action);
                }));
        }

        [Fact]
        public void ExplicitDefaultAndCancelPositions()
        {
            // Default Yes and no cancel button: Escape does nothing, the cross answers the preset's No.
            bool escaped = false;
            Assert.Equal(DialogResult.No, Desktop.Run(() => CPWSMessageBox.Show("Frage?", "Titel", "Anleitung", CPWSMessageBoxButtons.YesNo,
                    CPWSMessageBoxIcon.Error, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None),
                Desktop.Activate,
                box =>
                {
                    Assert.Equal("Button1", Name(box.AcceptButton));
                    Assert.Null(box.CancelButton);
                    // The handler shows that Escape really reached the focused control even though
                    // no cancel button closed the box. The next step waits for this flag before it
                    // uses the close cross.
                    box.ActiveControl.KeyUp += delegate { escaped = true; };
                    return Act(box, "Escape");
                },
                box => escaped && Act(box, "Kreuz")));
            // Default No and cancel Yes: Enter answers No, and Abbrechen its own Cancel, not the cancel button's Yes.
            foreach (var action in new[] { Tuple.Create("Enter", DialogResult.No), Tuple.Create("Abbrechen", DialogResult.Cancel) })
                Assert.Equal(action.Item2, Desktop.Run(() => CPWSMessageBox.Show("Frage?", "Titel", "Anleitung", CPWSMessageBoxButtons.YesNoCancel,
                        CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button2, CPWSMessageBoxButton.Button1),
                    Desktop.Activate,
                    box => Act(box, action.Item1)));
        }

        /// <summary>
        /// Assert.Throws runs inside Run with no steps. A box that did appear would stay open until
        /// the tick limit ran out, and the test would then fail.
        /// </summary>
        static string Rejected<T>(Func<object> show) where T : ArgumentException => Desktop.Run(() => Assert.Throws<T>(show)).ParamName;

        [Fact]
        public void ArgumentErrorsThrowBeforeTheBoxIsShown()
        {
            // The YesNo preset has no third button, so Button3 cannot be the default.
            Assert.Equal("defaultButton", Rejected<ArgumentException>(() => CPWSMessageBox.Show("T", "C", "I", CPWSMessageBoxButtons.YesNo,
                CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button3, CPWSMessageBoxButton.None)));
            // The OK preset has only one button, so Button2 cannot be the cancel button.
            Assert.Equal("cancelButton", Rejected<ArgumentException>(() => CPWSMessageBox.Show("T", "C", "I", CPWSMessageBoxButtons.OK,
                CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.Button2)));
            Assert.Equal("text", Rejected<ArgumentException>(() => CPWSMessageBox.Show(" ", "C")));
            // Link text without ProcessStartInfo is rejected and names linkStartInfo.
            Assert.Equal("linkStartInfo", Rejected<ArgumentException>(() => CPWSMessageBox.Show("T", "C", "I", CPWSMessageBoxButtons.OK,
                CPWSMessageBoxIcon.Info, "Link", null)));
            Assert.Equal("buttons", Rejected<ArgumentOutOfRangeException>(() => CPWSMessageBox.Show("T", "C", (CPWSMessageBoxButtons)9)));
            // No captions: only the dialog form itself can be given none.
            Form box = (Form)Activator.CreateInstance(typeof(CPWSMessageBox).Assembly.GetType("De.Torderel.CPWS.Framework.Utils.CPWSMessageBoxEx"), true);
            // The overload is picked by its parameter count of 12. In the arguments, the third
            // parameter carries the null captions.
            MethodInfo show = box.GetType().GetMethods().Single(m => m.Name == "Show" && m.GetParameters().Length == 12);
            Assert.Equal("ButtonCaptions", Rejected<ArgumentException>(() =>
            {
                try { return show.Invoke(box, new object[] { null, "T", null, "C", null, null, CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null, DialogResult.OK }); }
                catch (TargetInvocationException e) { throw e.InnerException; }
            }));
            // This confirms that none of the rejected calls left a form open.
            Assert.Empty(Application.OpenForms);
        }

        [Fact]
        public void LinkClickStartsItsProcessAndTheBoxStaysOpen()
        {
            string mark = Path.Combine(Path.GetTempPath(), "cpws_link_" + Guid.NewGuid().ToString("N"));
            // UseShellExecute is false, so the command runs directly. The box sees only its side
            // effect: the mark file is created.
            ProcessStartInfo start = new ProcessStartInfo("touch", mark) { UseShellExecute = false };
            Assert.Equal(DialogResult.Cancel, Desktop.Run(() => CPWSMessageBox.Show("Text", "Titel", "Anleitung", CPWSMessageBoxButtons.YesNoCancel,
                    CPWSMessageBoxIcon.Info, "Zur Hilfe", start),
                Desktop.Activate,
                box =>
                {
                    LinkLabel link = Desktop.Find<LinkLabel>(box, "lblLink");
                    Assert.Equal("Zur Hilfe", link.Visible ? link.Text : null);
                    // The second step needs the mark file to exist before it presses Escape, so
                    // the box must still be open after the link click. Escape then answers Cancel.
                    return Desktop.Click(link);
                },
                box => File.Exists(mark) && Act(box, "Escape")));
            // The mark file lies in the shared temp folder, so it is deleted here.
            File.Delete(mark);
        }
    }
}
