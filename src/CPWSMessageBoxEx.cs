/*
 * Builds and shows one modal message form. Show checks the arguments, fills the label with the
 * text and instruction, sets the caption, creates one button per caption, then sets the icon and
 * an optional link. It then blocks in ShowDialog and returns the form's result. Show also records
 * which button Enter and focus go to and which result the close cross yields, and the Activated
 * and FormClosed handlers read those fields later. An instance takes one Show call, because
 * buttons are only ever added to the panel and _DefaultResult is only filled while it is still
 * None.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace De.Torderel.CPWS.Framework.Utils
{
	/// <summary>
	/// Verallgemeinerte "MessageBox" für CPWS-APPs.
	/// </summary>
	internal partial class CPWSMessageBoxEx : Form
	{
		/// <summary>
		/// Für Verwendung in Link-Clicked-Event  
		/// </summary>
		ProcessStartInfo _LinkStartInfo;

		/// <summary>
		/// Das Ergebnis, das beim Schließen des Dialogs über das Close-Kreuz zurückgegeben wird.
		/// Da dieser DialogResult-Wert nicht vom Anwender auswählbar ist, wird dafür ein Abbrechenresultat verwendet.
		/// </summary>
		DialogResult _DefaultResult;

		/// <summary>
		/// Für Bedienung von außen
		/// </summary>
		Button _defButton;

		/// <summary>
		/// Gesetzt, wenn das Fenster selbst geschlossen wird (WM_CLOSE: Close-X, Alt+F4). Mono meldet auch
		/// das Schließen über einen Button als UserClosing.
		/// </summary>
		bool _closedByWindow;

		public CPWSMessageBoxEx()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Zeigt einen Dialog mit bis zu 3 Schaltflächen an.
		/// </summary>
		/// <param name="owner">Parent</param>
		/// <param name="text">Anzuzeigender Hauptmeldungstext</param>
		/// <param name="instruction">Anzuzeigender Instruktionstext</param>
		/// <param name="caption">Dialog-Titel</param>
		/// <param name="ButtonCaptions">Text-Array der anzuzeigenden Buttons. Die Anzahl muss der Anzahl der Buttons im Buttons-Array entsprechen</param>
		/// <param name="ButtonResults">Result-Array der anzuzeigenden Buttons. Die Anzahl muss der Anzahl der Buttons im Buttons-Array entsprechen</param>
		/// <param name="icon">Das anzuzeigende Iconsymbol</param>
		/// <param name="defaultButton">Die Nummer des Buttons, der den Standardbutton darstellen soll</param>
		/// <param name="cancelButton">Die Nummer des Buttons, der den Cancelbutton darstellen soll</param>
		/// <param name="linkText">Optional: Falls angegeben wird am Ende ein Text in der Art eines
		/// Hyperlinks angefügt, welcher die durch linkStartInfo definierte Aktion durchführt.</param>
		/// <param name="linkStartInfo">Vorgabewert, falls linkText angegeben wurde. ProcessStartInfo für Verwendung in "Process.Start() welches dann durch linkText angezeigte Aktion ausführt.</param>
		public DialogResult Show(IWin32Window owner, string text, string instruction,
			string caption, string[] ButtonCaptions, DialogResult[] ButtonResults,
			CPWSMessageBoxIcon icon, CPWSMessageBoxButton defaultButton,
			CPWSMessageBoxButton cancelButton, string linkText,
			ProcessStartInfo linkStartInfo,
			DialogResult defaultResult)
		{
			#region Parameter prüfen
			if (ButtonCaptions == null)
			{
				throw new System.ArgumentException("Es müssen Buttons übergeben werden.", "ButtonCaptions");
			}
			// Equal upper bounds mean equal lengths, so ButtonCaptions[i] and ButtonResults[i]
			// always describe the same button; without ButtonResults the buttons have no result.
			if (ButtonResults != null && ButtonCaptions.GetUpperBound(0) != ButtonResults.GetUpperBound(0))
			{
				throw new System.ArgumentException("Anzahl übergebener ButtonResults muss der Anzahl der Buttons entsprechen.", "ButtonResults");
			}
			// The enum's numeric value is compared with the button count, which is the upper bound
			// plus one: with three captions the upper bound is 2, so any value above 3 is
			// rejected.
			if ((int)defaultButton > ButtonCaptions.GetUpperBound(0) + 1)
			{
				throw new System.ArgumentException("Übergebener Default-Button übersteigt die Anzahl der darzustellenden Buttons", "defaultButton");
			}
			if ((int)cancelButton > ButtonCaptions.GetUpperBound(0) + 1)
			{
				throw new System.ArgumentException("Übergebener Cancel-Button übersteigt die Anzahl der darzustellenden Buttons", "cancelButton");
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				throw new System.ArgumentException("Es muss ein Meldetext übergeben werden.", "text");
			}
			// A blank linkText hides the link and lets linkStartInfo be null; only a visible link
			// needs start info.
			if (!string.IsNullOrWhiteSpace(linkText) && linkStartInfo == null)
			{
				throw new System.ArgumentException("Wird ein Linktext angegeben, so muss auch eine Startinformation mitgeliefert werden.", "linkStartInfo");
			}
			#endregion Parameter prüfen

			// _DefaultResult starts as None. With no cancel button the caller's defaultResult
			// becomes the close-cross result. Otherwise the loop below takes that button's own
			// result, and defaultResult is not used.
			if (cancelButton == CPWSMessageBoxButton.None) _DefaultResult = defaultResult;
			lblText.Text = text;
			// A null or empty instruction adds nothing; a non-empty one goes into the same label
			// after a blank line, behind a » marker.
			if (instruction != null && instruction != string.Empty)
			{
				lblText.Text += "\r\n\r\n» " + instruction;
			}
			// A blank caption leaves the form's title unchanged.
			if (!string.IsNullOrWhiteSpace(caption)) this.Text = caption;

			// Buttons im Flowlayoutpanel in umgekehrter Reihenfolge erzeugen, damit die Tab-Order stimmt.

			for (var i = ButtonCaptions.GetUpperBound(0); i >= 0; i--)
			{
				// The panel flows right to left, so the first button created (the last caption)
				// sits at the right edge and Button1 ends up leftmost; Yes, No, Cancel therefore
				// read left to right.
				Button fButton = new Button();
				// Buttons are named by their 1-based position. That name is the only link to
				// defaultButton and cancelButton, which are matched by their enum member name, so
				// None never matches a button.
				fButton.Name = "Button" + (i + 1).ToString();
				fButton.Parent = flpanButtons;

				fButton.MinimumSize = new System.Drawing.Size(80, 23);
				fButton.Text = ButtonCaptions[i];
				if (ButtonResults != null) fButton.DialogResult = ButtonResults[i];
				if (defaultButton.ToString() == fButton.Name)
				{
					this.AcceptButton = fButton;
					_defButton = fButton;
				}
				if (cancelButton.ToString() == fButton.Name)
				{
					this.CancelButton = fButton;
					if (_DefaultResult == DialogResult.None && ButtonResults != null) _DefaultResult = ButtonResults[i];
				}
			}

			switch (icon)
			{
				case CPWSMessageBoxIcon.Info:
					picIcon.Image = Properties.Resources.FI_Information_32x32;
					break;

				case CPWSMessageBoxIcon.Warning:
					picIcon.Image = Properties.Resources.FI_Warnung_32x32;
					break;

				case CPWSMessageBoxIcon.Error:
					picIcon.Image = Properties.Resources.FI_Fehler_32x32;
					break;

				default:
					// Any other icon value hides the picture box rather than keeping the
					// designer's information image.
					picIcon.Visible = false;
					break;
			}

			if (!string.IsNullOrWhiteSpace(linkText))
			{
				_LinkStartInfo = linkStartInfo;
				lblLink.Text = linkText;
			}
			else
			{
				lblLink.Visible = false;
			}

			// The form stays above other windows, also when it is shown without an owner.
			TopMost = true;

			// The call blocks until the form closes; the returned value is the form's DialogResult
			// after FormClosed has run.
			if (owner == null)
				return ShowDialog();
			else
				return ShowDialog(owner);
		}

		private void lblLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Only reachable while the link label is visible, which Show allows only with a
			// non-blank linkText and a non-null start info; the dialog stays open afterwards.
			Process.Start(this._LinkStartInfo);
		}

		/// <summary>
		/// Die Funktion setzt den Focus auf den Default-Button
		/// </summary>
		private void CPWSMessageBoxEx_Activated(object sender, System.EventArgs e)
		{
			// Runs on every activation, so focus goes back to the default button whenever the
			// dialog returns to the front.
			if (_defButton != null) _defButton.Focus();
		}


		/// <summary>
		/// Bei Schließen über den X-Button das bei Buttondrücken vorgesehene "_DefaultResult" DialogResult setzen.
		/// </summary>
		/// <remarks>Herbst 2021, Hintergrund:
		/// Teile einige alten VB6-Anwendungen vertrauen darauf, dass Rückgabewert von X-Close nicht cancel ist.</remarks>
		private void CPWSMessageBoxEx_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Closing through the window cross or Alt+F4 reports UserClosing with a result of
			// Cancel, which is replaced with _DefaultResult: No in a Yes/No box, OK in an OK box.
			// When the result already equals _DefaultResult nothing changes.
			if (e.CloseReason == CloseReason.UserClosing && _closedByWindow && this.DialogResult != _DefaultResult)
			{
				this.DialogResult = _DefaultResult;
				this.Close();
			}
		}

		protected override void WndProc(ref Message m)
		{
			// WM_CLOSE comes from the window cross or Alt+F4, never from a button.
			if (m.Msg == 0x0010)
			{
				_closedByWindow = true;
			}
			base.WndProc(ref m);
		}
	}




}
