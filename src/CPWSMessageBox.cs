/*
 * Maps the shorthand argument sets of the public Show overloads onto the full argument list of the
 * internal dialog form, and returns whatever that form's Show returns. Each overload creates a new
 * form and fills in defaults for what it leaves out: no owner, no instruction, the Info icon, the
 * OK button and no link. A single CPWSMessageBoxButtons value yields the captions, results,
 * default button, cancel button and close-cross result through the private helpers at the end.
 * Those helpers must agree by position: captions and results are parallel arrays, and the default
 * and cancel buttons point into them by 1-based number.
 */
using System.Diagnostics;
using System.Windows.Forms;

namespace De.Torderel.CPWS.Framework.Utils
{
	/// <summary>
	/// Verallgemeinerte "MessageBox" für CPWS-APPs.
	/// </summary>
	public static class CPWSMessageBox
	{
		/// <summary>
		/// Zeigt eine Dialogmeldung mit OK-Button an.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <remarks>Herbst 2021, Hintergrund:
		/// Teile einige alten VB6-Anwendungen vertrauen dafür, dass Rückgabewert von X-Close nicht cancel.</remarks>
		public static DialogResult Show(string text, string caption)
		{
			// A fresh form per call is required. The dialog's Show adds buttons to its panel and
			// only sets its close-cross result while that is still None, so a reused instance
			// would keep the earlier buttons and result.
			var cpwsBox = new CPWSMessageBoxEx();
			// OK-only calls pass None as cancel button, so the explicit DialogResult.OK becomes
			// the close-cross result and the cross returns the same value as the button. Button1
			// is the only button and becomes the accept button; Escape does nothing because no
			// cancel button is set.
			return cpwsBox.Show(null, text, null, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK), 
				GetDialogResults(CPWSMessageBoxButtons.OK), CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null, 
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung, die abhängig von Owner darzustellen ist (parent).
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption)
		{
			// Same as the two-argument overload, but the dialog is shown modally over owner; a
			// null owner falls back to ShowDialog without an owner.
			var cpwsBox = new CPWSMessageBoxEx();
			return cpwsBox.Show(owner, text, null, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK),
				GetDialogResults(CPWSMessageBoxButtons.OK), CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung, die abhängig vom Icon Dialogtyp darzustellen ist.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		public static DialogResult Show(string text, string caption, CPWSMessageBoxIcon icon)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Only the icon differs from the plain OK box; a value other than Info, Warning or
			// Error hides the icon picture entirely.
			return cpwsBox.Show(null, text, null, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK),
				GetDialogResults(CPWSMessageBoxButtons.OK), icon, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung mit OK-Button, die passend owner darzustellen ist,
		/// dessen Dialogtyp abhängig vom Icon bestimmt wird.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, CPWSMessageBoxIcon icon)
		{
			// Combines an owner window with a chosen icon; buttons and close-cross result stay
			// those of the plain OK box.
			var cpwsBox = new CPWSMessageBoxEx();
			return cpwsBox.Show(owner, text, null, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK),
				GetDialogResults(CPWSMessageBoxButtons.OK), icon, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung mit OK-Button und der angegebenen Hauptmeldung und Instruktionsmeldung,
		/// die als Nachrichtentyp durch des Icon beschrieben wird.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxIcon icon)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// The dialog's Show takes the instruction before the caption, the reverse of this
			// overload's parameter order, so the two arguments are swapped in the call. Any new
			// overload has to keep that mapping. A null or empty instruction shows nothing extra.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK),
				GetDialogResults(CPWSMessageBoxButtons.OK), icon, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung mit OK-Button und der angegebenen Hauptmeldung und Instruktionsmeldung,
		/// als Child von owner und die als Nachrichtentyp durch des Icon beschrieben wird.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxIcon icon)
		{
			// Owner variant of the previous overload, with the same caption and instruction swap
			// in the call.
			var cpwsBox = new CPWSMessageBoxEx();
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK),
				GetDialogResults(CPWSMessageBoxButtons.OK), icon, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}





		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <remarks>
		/// Der Dialog erhält die Ergebnisse Cancel bzw. No, wenn die Meldung über das Close-X beendet wird,
		/// damit "alte" VB6-Anwendungen funktionieren.
		/// </remarks>
		public static DialogResult Show(string text, string caption, CPWSMessageBoxButtons buttons)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// For a preset button set every derived argument comes from the same buttons value.
			// Example YesNoCancel: captions and results Yes, No, Cancel; default Button1; cancel
			// Button3. Because a cancel button is named, the dialog takes the close-cross result
			// from that button (Cancel), and the value from GetStandardDialogResult is evaluated
			// but not used. Only the OK preset, whose cancel button is None, actually uses it.
			return cpwsBox.Show(null, text, null, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), CPWSMessageBoxIcon.Info, 
				GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt ein Dialog mit einem oder mehreren Buttons an, die mit Owner (parent) verknüpft sind.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <remarks>
		/// Der Dialog erhält die Ergebnisse Cancel bzw. No, wenn die Meldung über das Close-X beendet wird,
		/// damit "alte" VB6-Anwendungen funktionieren.
		/// </remarks>
		public static DialogResult Show(IWin32Window owner, string text, string caption, CPWSMessageBoxButtons buttons)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Owner variant of the preset-button overload; the icon is fixed to Info.
			return cpwsBox.Show(owner, text, null, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), CPWSMessageBoxIcon.Info, 
				GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt Dialog mit Instruktionsmeldung, Nachrichtentyp "Info" sowie dem Button OK.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		public static DialogResult Show(string text, string caption, string instruction)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// A call with three strings binds to this overload, so the third string is the
			// instruction, not a caption or a button set; the box offers only OK.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK), 
				GetDialogResults(CPWSMessageBoxButtons.OK), CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine als Child von owner definierte Dialogmeldung mit Instruktionsmeldung, 
		/// Nachrichtentyp "Info" sowie dem Button OK.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction)
		{
			// Owner variant of the three-string overload; the icon stays Info and the only button
			// is OK.
			var cpwsBox = new CPWSMessageBoxEx();
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(CPWSMessageBoxButtons.OK), 
				GetDialogResults(CPWSMessageBoxButtons.OK), CPWSMessageBoxIcon.Info, CPWSMessageBoxButton.Button1, CPWSMessageBoxButton.None, null, null,
				DialogResult.OK);
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung an, in der ein Text mit Hauptmessage, Instruktionsmeldungsfeld sowie einer bestimmten Anzahl von Schaltflächen dargestellt werden.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxButtons buttons)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// The icon stays Info and everything button-related comes from buttons. For YesNo that
			// means focus and Enter go to No (Button2), and Escape and the close cross both yield
			// No.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), 
				CPWSMessageBoxIcon.Info, GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung an, die passend zu Owner (parent) dargestellt ist, die einen bestimmten Text mit Hauptmessage, Instruktionsmeldung 
		///  sowie einer bestimmten Anzahl von Schaltflächen enthält.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxButtons buttons)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Owner variant with instruction and a preset button set; the close-cross result
			// follows the preset exactly as in the overload without owner.
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons),
				CPWSMessageBoxIcon.Info, GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung an, die einen bestimmten Text mit Hauptmessage, Instruktionsmeldung und Symboldarstellung,
		/// bestimmtem Schaltflächen und spezieller Symboldarstellung enthät.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxButtons buttons, CPWSMessageBoxIcon icon)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Here the icon is passed through as well. With CorrectReject the captions TXT_CORRECT
			// and TXT_REJECT return Cancel and OK respectively. Button1 is both the accept and the
			// cancel button, so Enter, Escape and the close cross all yield Cancel.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), icon,
				GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt eine Dialogmeldung mit einem bestimmten Text mit Hauptmessage, Instruktionsmeldung und Symboldarstellung,
		/// bestimmtem Schaltflächen und spezieller Symboldarstellung an, deren parent der Owner-Parameter ist.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Owner variant of the previous overload; only the window the dialog is shown over
			// differs.
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), icon,
				GetDefaultButton(buttons), GetCancelButton(buttons), null, null, GetStandardDialogResult(buttons));
		}


		#region Mit Link

		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an. Am Text wird ein Link angefügt.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="linkText">Falls angegeben wird am Ende ein Text in der Art eines
		/// Hyperlinks angefügt, welcher die durch linkStartInfo definierte Aktion durchführt.</param>
		/// <param name="linkStartInfo">Falls linkText angegeben wurde, ist hier der Wert für ProcessStartInfo zu setzen. 
		/// Mit diesem Wert wird dann "Process.Start(linkStartInfo)" aufgerufen, welches dann die durch linkText
		/// angezeigte Aktion ausführt.</param>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon, string linkText, ProcessStartInfo linkStartInfo)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// linkText and linkStartInfo go through unchanged. A non-blank linkText with a null
			// linkStartInfo makes the dialog throw ArgumentException before anything is shown,
			// while a blank linkText hides the link and ignores linkStartInfo.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), 
				icon, GetDefaultButton(buttons), GetCancelButton(buttons),
				linkText, linkStartInfo, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an, die mit Owner (parent) verknüpft sind. 
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="linkText">Falls angegeben wird am Ende ein Text in der Art eines
		/// Hyperlinks angefügt, welcher die durch linkStartInfo definierte Aktion durchführt.</param>
		/// <param name="linkStartInfo">Falls linkText angegeben wurde, ist hier der Wert für ProcessStartInfo zu setzen. 
		/// Mit diesem Wert wird dann "Process.Start(linkStartInfo)" aufgerufen, welches dann die durch linkText
		/// angezeigte Aktion ausführt.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon, string linkText, ProcessStartInfo linkStartInfo)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Owner variant of the link overload; the link rules and the preset-derived buttons
			// are the same.
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), 
				icon, GetDefaultButton(buttons), GetCancelButton(buttons),
				linkText, linkStartInfo, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="defaultButton">Bestimmt den Standardbutton, der dann immer den Focus hat.</param>
		/// <param name="cancelButton">Bestimmt den Cancelbutton; wird die Dialogmeldung über Close-X gelöscht, so wird diese Rückgabe als "Abbrechen"
		/// behandelt.</param>
		/// <remarks>
		/// Der Dialog erhält die Ergebnisse Cancel bzw. No, wenn die Meldung über das Close-X beendet wird,
		/// damit "alte" VB6-Anwendungen funktionieren.
		/// </remarks>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon, CPWSMessageBoxButton defaultButton, CPWSMessageBoxButton cancelButton)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// The caller overrides the preset's default and cancel positions; the dialog rejects a
			// position whose numeric value exceeds the preset's button count. With cancelButton
			// None, GetStandardDialogResult supplies the close-cross result (No for YesNo) and
			// Escape does nothing. A cancelButton that is named takes its result from that button
			// instead.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), icon, 
				defaultButton, cancelButton, null, null, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an, die mit Owner (parent) verknüpft sind.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="defaultButton">Bestimmt den Standardbutton, der dann immer den Focus hat.</param>
		/// <param name="cancelButton">Bestimmt den Cancelbutton; wird die Dialogmeldung über Close-X gelöscht, so wird diese Rückgabe als "Abbrechen"
		/// behandelt.</param>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon, CPWSMessageBoxButton defaultButton, CPWSMessageBoxButton cancelButton)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Owner variant of the overload with explicit default and cancel positions; the same
			// range checks and close-cross rules apply.
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), 
				icon, defaultButton, cancelButton, null, null, GetStandardDialogResult(buttons));
		}

		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an. Am Text wird ein Link angefügt.
		/// </summary>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="defaultButton">Bestimmt den Standardbutton, der dann immer den Focus hat.</param>
		/// <param name="cancelButton">Bestimmt den Cancelbutton; wird die Dialogmeldung über Close-X gelöscht, so wird diese Rückgabe als "Abbrechen"
		/// behandelt.</param>
		/// <param name="linkText">Falls angegeben wird am Ende ein Text in der Art eines
		/// Hyperlinks angefügt, welcher die durch linkStartInfo definierte Aktion durchführt.</param>
		/// <param name="linkStartInfo">Falls linkText angegeben wurde, ist hier der Wert für ProcessStartInfo zu setzen. 
		/// Mit diesem Wert wird dann "Process.Start(linkStartInfo)" aufgerufen, welches dann die durch linkText
		/// angezeigte Aktion ausführt.</param>
		/// <remarks>
		/// Der Dialog erhält die Ergebnisse Cancel bzw. No, wenn die Meldung über das Close-X beendet wird,
		/// damit "alte" VB6-Anwendungen funktionieren.
		/// </remarks>
		public static DialogResult Show(string text, string caption, string instruction, CPWSMessageBoxButtons buttons,
			CPWSMessageBoxIcon icon, CPWSMessageBoxButton defaultButton, CPWSMessageBoxButton cancelButton,
			string linkText, ProcessStartInfo linkStartInfo)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Combines explicit positions with a link. A link click only starts the process and
			// leaves the dialog open, so the returned result still comes from a button or the
			// close cross.
			return cpwsBox.Show(null, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), icon, 
				defaultButton, cancelButton, linkText, linkStartInfo, GetStandardDialogResult(buttons));
		}


		/// <summary>
		/// Zeigt einen Dialog mit einem oder mehreren Buttons an. Am Text wird ein Link angefügt.
		/// </summary>
		/// <param name="owner">Gibt das Fenster an, in dessen Besitz der Dialog ist.</param>
		/// <param name="text">Gibt den im Nachrichtenfenster anzuzeigenden Meldungstext an.</param>
		/// <param name="caption">Gibt den im Nachrichtenfenster in der Titelleiste anzuzeigenden Titelleistentext an.</param>
		/// <param name="instruction">Gibt den im Nachrichtenfenster anzuzeigenden Instruktionstext an.</param>
		/// <param name="buttons">Bestimmt, welche Schaltflächen im Nachrichtenfeld angezeigt werden.</param>
		/// <param name="icon">Gibt den im Nachrichtenfenster anzuzeigenden Symboltyp an.</param>
		/// <param name="defaultButton">Bestimmt den Standardbutton, der dann immer den Focus hat.</param>
		/// <param name="cancelButton">Bestimmt den Cancelbutton; wird die Dialogmeldung über Close-X gelöscht, so wird diese Rückgabe als "Abbrechen"
		/// behandelt.</param>
		/// <param name="linkText">Falls angegeben wird am Ende ein Text in der Art eines
		/// Hyperlinks angefügt, welcher die durch linkStartInfo definierte Aktion durchführt.</param>
		/// <param name="linkStartInfo">Falls linkText angegeben wurde, ist hier der Wert für ProcessStartInfo zu setzen. 
		/// Mit diesem Wert wird dann "Process.Start(linkStartInfo)" aufgerufen, welches dann die durch linkText
		/// angezeigte Aktion ausführt.</param>
		/// <returns>Notiz: Der Dialog erhält die Ausgabe https://learn.microsoft.com/en-us/dotnet/api/system.windows.forms.dialogresult
		/// </returns>
		/// <remarks>
		/// Notitz: Der Dialog erhält die Ergebnisse Cancel bzw. No, wenn die Meldung über das Close-X beendet wird,
		/// damit "alte" VB6-Anwendungen funktionieren.
		/// </remarks>
		public static DialogResult Show(IWin32Window owner, string text, string caption, string instruction, CPWSMessageBoxButtons buttons, 
			CPWSMessageBoxIcon icon, CPWSMessageBoxButton defaultButton, CPWSMessageBoxButton cancelButton,
			string linkText, ProcessStartInfo linkStartInfo)
		{
			var cpwsBox = new CPWSMessageBoxEx();
			// Fullest public overload; every other overload is a shorter form of this argument
			// set.
			return cpwsBox.Show(owner, text, instruction, caption, GetButtonCaptions(buttons), GetDialogResults(buttons), icon, 
				defaultButton, cancelButton, linkText, linkStartInfo, GetStandardDialogResult(buttons));
		}
		#endregion Mit Link



		#region private

		/// <summary>
		/// Captions come from the resource strings in left-to-right display order, and the array
		/// length decides how many buttons the dialog creates. Any value not listed, OK included,
		/// falls through to the single OK caption. The order must match GetDialogResults index for
		/// index, because the dialog pairs ButtonCaptions[i] with ButtonResults[i].
		/// </summary>
		private static string[] GetButtonCaptions(CPWSMessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case CPWSMessageBoxButtons.YesNoCancel:
					return new string[] 
						{ Properties.Resources.TXT_YES, Properties.Resources.TXT_NO, Properties.Resources.TXT_CANCEL };
				case CPWSMessageBoxButtons.YesNo:
					return new string[] 
						{ Properties.Resources.TXT_YES, Properties.Resources.TXT_NO };
				case CPWSMessageBoxButtons.CorrectReject:
					return new string[] 
						{ Properties.Resources.TXT_CORRECT, Properties.Resources.TXT_REJECT };
				default:
					return new string[] { Properties.Resources.TXT_OK };
			}
		}


		/// <summary>
		/// Results in the same order as the captions. For CorrectReject the first button returns
		/// Cancel and the second returns OK, and the dialog hands these values back unchanged.
		/// Unlisted values fall back to a single OK, matching the single OK caption.
		/// </summary>
		private static DialogResult[] GetDialogResults(CPWSMessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case CPWSMessageBoxButtons.YesNoCancel:
					return new DialogResult[] 
						{ DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
				case CPWSMessageBoxButtons.YesNo:
					return new DialogResult[] 
						{ DialogResult.Yes, DialogResult.No };
				case CPWSMessageBoxButtons.CorrectReject:
					return new DialogResult[] 
						{ DialogResult.Cancel, DialogResult.OK };
				default:
					return new DialogResult[] { DialogResult.OK };
			}
		}


		/// <summary>
		/// Positions count from 1 in display order. YesNo makes Button2, the No button, the accept
		/// and focused button, so pressing Enter right away answers No. Every other preset, and any
		/// unlisted value, uses the first button.
		/// </summary>
		private static CPWSMessageBoxButton GetDefaultButton(CPWSMessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case CPWSMessageBoxButtons.YesNoCancel:
					return CPWSMessageBoxButton.Button1;
				case CPWSMessageBoxButtons.YesNo:
					return CPWSMessageBoxButton.Button2;
				case CPWSMessageBoxButtons.CorrectReject:
					return CPWSMessageBoxButton.Button1;
				default:
					return CPWSMessageBoxButton.Button1;
			}
		}


		/// <summary>
		/// Names the button that Escape clicks and whose result the dialog returns for the close
		/// cross. YesNoCancel gives Button3 (Cancel), YesNo gives Button2 (No) and CorrectReject
		/// gives Button1 (Cancel). OK and unlisted values give None, so the close-cross result then
		/// comes from GetStandardDialogResult.
		/// </summary>
		private static CPWSMessageBoxButton GetCancelButton(CPWSMessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case CPWSMessageBoxButtons.YesNoCancel:
					return CPWSMessageBoxButton.Button3;
				case CPWSMessageBoxButtons.YesNo:
					return CPWSMessageBoxButton.Button2;
				case CPWSMessageBoxButtons.CorrectReject:
					return CPWSMessageBoxButton.Button1;
				default:
					return CPWSMessageBoxButton.None;
			}
		}


		/// <summary>
		/// The dialog uses this value only when no cancel button is named, which among the presets
		/// happens only for OK. The other entries equal their cancel buttons' results: Cancel, No,
		/// Cancel. Unlike the helpers above, which fall back to OK, an undefined value throws here.
		/// As the last argument evaluated, it makes the call fail before the dialog is shown.
		/// </summary>
		private static DialogResult GetStandardDialogResult(CPWSMessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case CPWSMessageBoxButtons.OK:
					return DialogResult.OK;
				case CPWSMessageBoxButtons.YesNoCancel:
					return DialogResult.Cancel;
				case CPWSMessageBoxButtons.YesNo:
					return DialogResult.No;
				case CPWSMessageBoxButtons.CorrectReject:
					return DialogResult.Cancel;
				default:
					throw new System.ArgumentOutOfRangeException(nameof(buttons), "Es wurde ein nicht definierter Wert übergeben.");
			}
		}

		#endregion private
	}
}
